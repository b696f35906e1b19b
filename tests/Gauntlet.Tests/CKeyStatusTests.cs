/*
 * Drives CKeyStatus through GameHarness.Hold, which sets the keys MonoGame's Keyboard reports, and
 * checks the masks each Update leaves: Button for keys held, Just for the update on which a press
 * starts, and UnJust for the update on which a release happens.
 */
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Gauntlet.Tests
{
    public class CKeyStatusTests
    {
        [Fact]
        public void HeldKeyIsJustOnceAndReleaseIsUnJustOnce()
        {
            // The Device is set to KEYBOARD so that keys are read at all; the test at the end
            // shows that a default CKeyStatus reads nothing.
            var key = new CKeyStatus { Device = CTRL_DEVICE.KEYBOARD };
            uint a = 1u << (int)CTRL.A;
            // The bit for A is expected in both Just and Button on the first update, and only in
            // Button on the next one.
            GameHarness.Hold(Keys.A);
            key.Update();
            Assert.Equal(a, key.Just & a);
            Assert.Equal(a, key.Button & a);
            key.Update();
            Assert.Equal(0u, key.Just);
            Assert.Equal(a, key.Button);
            // Hold with no keys releases them all, so this update sees A go up.
            GameHarness.Hold();
            key.Update();
            Assert.Equal(a, key.UnJust);
            Assert.Equal(0u, key.Button);
            key.Update();
            Assert.Equal(0u, key.UnJust);
        }

        [Fact]
        public void ArrowSetsDpadBitAndStick()
        {
            var key = new CKeyStatus { Device = CTRL_DEVICE.KEYBOARD };
            GameHarness.Hold(Keys.Up, Keys.LeftShift);
            key.Update();
            Assert.Equal((1u << (int)CTRL.DUP) | 0x40u, key.Button);
            Assert.Equal(1f, key.Analog[(int)CTRL_ANALOG.LY]);
            // The keyboard list is static, so keys are released here to keep them from reaching
            // the next test.
            GameHarness.Hold();
        }

        [Fact]
        public void NothingSlotStaysClear()
        {
            var key = new CKeyStatus();
            GameHarness.Hold(Keys.A, Keys.Up);
            key.Update();
            Assert.Equal(0u, key.Button | key.Just);
            Assert.Equal(0f, key.Analog[(int)CTRL_ANALOG.LY]);
            GameHarness.Hold();
        }
    }
}
