/*
 * Keeps one CKeyStatus per player slot and refreshes them all when Update is called once per
 * frame. The static constructor runs on first use of the class. It checks which of the four
 * gamepads are connected at that moment and binds slot i to pad i, or to NOTHING if that pad is
 * absent; slot 0 then takes the keyboard, so player one can always play.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Gauntlet
{
	public static class CController
	{
		public static int iMaxPlayer = 4;

		public static int iRepeatStart = 16;
		public static int iRepeatInt = 8;
		public static int mainpad = 0;

		/// <summary>
		/// Sized from iMaxPlayer, which is declared above this field so it is already set when this
		/// initializer runs.
		/// </summary>
		public static CKeyStatus[] key = new CKeyStatus[iMaxPlayer];

		static CController() {

			for (int i = 0; i < iMaxPlayer; i++)
			{
				key[i] = new CKeyStatus();

			}


			// pd advances in both branches, so a slot index always equals its pad's PlayerIndex. A
			// pad missing at this point leaves that slot NOTHING, or KEYBOARD for slot 0. The four fixed blocks write
			// slots 0 to 3, so iMaxPlayer must be at least 4.
			int pd = 0;
			GamePadState state;

			state = GamePad.GetState(PlayerIndex.One);

			if (state.IsConnected)
			{
				key[pd].Device = CTRL_DEVICE.PAD0;
				key[pd].AnalogToPad = true;

				pd++;
			}
			else
			{
				key[pd].Device = CTRL_DEVICE.KEYBOARD;
				pd++;
			}

			state = GamePad.GetState(PlayerIndex.Two);

			if (state.IsConnected)
			{
				key[pd].Device = CTRL_DEVICE.PAD1;
				key[pd].AnalogToPad = true;

				pd++;
			}
			else
			{
				key[pd].Device = CTRL_DEVICE.NOTHING;
				pd++;
			}

			state = GamePad.GetState(PlayerIndex.Three);

			if (state.IsConnected)
			{
				key[pd].Device = CTRL_DEVICE.PAD2;
				key[pd].AnalogToPad = true;

				pd++;
			}
			else
			{
				key[pd].Device = CTRL_DEVICE.NOTHING;
				pd++;
			}

			state = GamePad.GetState(PlayerIndex.Four);

			if (state.IsConnected)
			{
				key[pd].Device = CTRL_DEVICE.PAD3;
				key[pd].AnalogToPad = true;

				pd++;
			}
			else
			{
				key[pd].Device = CTRL_DEVICE.NOTHING;
				pd++;
			}
		}
		public static void Update()
		{

			for (int i = 0; i < iMaxPlayer; i++)
			{
				key[i].Update();
			}
		}

	}
}
