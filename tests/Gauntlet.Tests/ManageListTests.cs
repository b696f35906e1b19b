/*
 * Rules the meters and the emitters rest on: MeterManage's and PEmitterManage's linked lists (add in order,
 * Deletes of flagged entries wherever they sit, DeleteAll) and the meter's red trail that follows the life.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Xunit;

namespace Gauntlet.Tests
{
    /// <summary>
    /// The manager lists are static, so each test clears them with DeleteAll first.
    /// </summary>
    public class ManageListTests
    {
        // Which meters MeterManage still updates: each update counts a display_time of 10 down by one.
        static bool[] Updated(params Meter[] meters)
        {
            foreach (Meter m in meters) m.display_time = 10;
            MeterManage.UpdateMeters(new GameTime());
            // A meter still at 10 was not in the list when UpdateMeters ran.
            return System.Array.ConvertAll(meters, m => m.display_time == 9);
        }

        [Fact]
        public void MeterManageDeletesFlaggedMetersAndAll()
        {
            MeterManage.DeleteAll();
            Meter a = new Meter(), b = new Meter(), c = new Meter(), d = new Meter();
            foreach (Meter m in new[] { a, b, c, d }) MeterManage.Add(m);
            // Flagging the first and the third checks deletion at the head and in the middle.
            a.delete_flag = c.delete_flag = true;
            MeterManage.Deletes();
            Assert.Equal(new[] { false, true, false, true }, Updated(a, b, c, d));
            MeterManage.DeleteAll();
            Assert.Equal(new[] { false }, Updated(b));
        }

        [Fact]
        public void MeterTrailFallsOneAStepToTheLifeAndNeverRises()
        {
            // display_time counts down from 2 and is expected to stop at 0, as checked after six
            // updates.
            Meter m = new Meter { display_time = 2 };
            Figure f = new Figure { life = 100 };
            m.InitLife(f);
            // The life drops by 3 at once, but the trail is expected to fall one per update: 100,
            // then 99, then 97 after five more, and no lower.
            f.life = 97;
            m.SetLife(f);
            m.Update(new GameTime());
            Assert.Equal(99, m.meter_length_old);
            for (int i = 0; i < 5; i++) m.Update(new GameTime());
            Assert.Equal(97, m.meter_length_old);
            Assert.Equal(0, m.display_time);
            // A rise in life leaves the trail where it was, and meter_max keeps the 100 taken by
            // InitLife.
            f.life = 99;
            m.SetLife(f);
            m.Update(new GameTime());
            Assert.Equal(97, m.meter_length_old);
            Assert.Equal(100, m.meter_max);

            m.display_time = -1; // the hero's meter: shown for good
            m.Update(new GameTime());
            Assert.Equal(-1, m.display_time);
        }

        /// <summary>
        /// Probe records the order in which PEmitterManage updates it. The test never adds probes
        /// by hand, so it relies on construction alone to put them in the list.
        /// </summary>
        class Probe : PEmitter
        {
            /// <summary>
            /// This list is static and shared by all probes, so the test clears it between checks.
            /// </summary>
            public static List<Probe> seen = new List<Probe>();
            public Probe() : base(Vector3.Zero) { }
            public override void Update(GameTime gameTime) => seen.Add(this);
        }

        [Fact]
        public void PEmitterManageUpdatesInOrderAndDeletesFlagged()
        {
            PEmitterManage.DeleteAll();
            Probe a = new Probe(), b = new Probe(), c = new Probe(), d = new Probe();
            PEmitterManage.UpdateEmitters(new GameTime());
            Assert.Equal(new[] { a, b, c, d }, Probe.seen);
            a.delete_flag = c.delete_flag = true;
            PEmitterManage.Deletes();
            Probe.seen.Clear();
            PEmitterManage.UpdateEmitters(new GameTime());
            // Only the unflagged b and d remain, in their order.
            Assert.Equal(new[] { b, d }, Probe.seen);
            PEmitterManage.DeleteAll();
            Probe.seen.Clear();
            PEmitterManage.UpdateEmitters(new GameTime());
            Assert.Empty(Probe.seen);
        }
    }
}
