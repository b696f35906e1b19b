/*
 * State of one player slot's input, refreshed by CController.Update once per frame. Button holds
 * the bits held now, Just the bits pressed since the last Update and UnJust the bits released
 * since then; bit n is 1 << (int)CTRL.n. Analog holds the sticks and triggers by CTRL_ANALOG.
 * A pad slot reads its GamePad; the KEYBOARD slot reads the fixed key map below.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Gauntlet
{
	public class CKeyStatus
	{
		public CTRL_DEVICE Device = CTRL_DEVICE.NOTHING;
		public bool AnalogToPad = false;

		public uint Button = 0;
		public uint Just = 0;
		public uint UnJust = 0;
		public float[] Analog = new float[(int)CTRL_ANALOG.MAX];

		/// <summary>
		/// Keyboard map, indexed by CTRL: arrows for the D-pad, Enter START, Back BACK, left Shift
		/// the left stick button (dash), R the right stick button, Q LB, E RB, and A, B, X, Y for
		/// the face buttons. DUMMY and BIG have no key.
		/// </summary>
		static Keys[] keymap = new Keys[] {
			Keys.Up, Keys.Down, Keys.Right, Keys.Left, Keys.Enter, Keys.Back, Keys.LeftShift, Keys.R,
			Keys.Q, Keys.E, Keys.None, Keys.None, Keys.A, Keys.B, Keys.X, Keys.Y,
		};

		static uint Bit(CTRL c, bool on)
		{
			return on ? (1u << (int)c) : 0u;
		}

		public void Update()
		{
			uint now = 0;
			for (int i = 0; i < Analog.Length; i++)
			{
				Analog[i] = 0;
			}

			switch (Device)
			{
				case CTRL_DEVICE.KEYBOARD:
					KeyboardState ks = Keyboard.GetState();
					for (int i = 0; i < keymap.Length; i++)
					{
						if (keymap[i] != Keys.None && ks.IsKeyDown(keymap[i]))
						{
							now |= 1u << i;
						}
					}
					// The arrows also drive the left stick, and I, K, J, L the right one.
					Analog[(int)CTRL_ANALOG.LX] = (ks.IsKeyDown(Keys.Right) ? 1 : 0) - (ks.IsKeyDown(Keys.Left) ? 1 : 0);
					Analog[(int)CTRL_ANALOG.LY] = (ks.IsKeyDown(Keys.Up) ? 1 : 0) - (ks.IsKeyDown(Keys.Down) ? 1 : 0);
					Analog[(int)CTRL_ANALOG.RX] = (ks.IsKeyDown(Keys.L) ? 1 : 0) - (ks.IsKeyDown(Keys.J) ? 1 : 0);
					Analog[(int)CTRL_ANALOG.RY] = (ks.IsKeyDown(Keys.I) ? 1 : 0) - (ks.IsKeyDown(Keys.K) ? 1 : 0);
					break;

				case CTRL_DEVICE.PAD0:
				case CTRL_DEVICE.PAD1:
				case CTRL_DEVICE.PAD2:
				case CTRL_DEVICE.PAD3:
					GamePadState ps = GamePad.GetState((PlayerIndex)(Device - CTRL_DEVICE.PAD0));
					Analog[(int)CTRL_ANALOG.LX] = ps.ThumbSticks.Left.X;
					Analog[(int)CTRL_ANALOG.LY] = ps.ThumbSticks.Left.Y;
					Analog[(int)CTRL_ANALOG.RX] = ps.ThumbSticks.Right.X;
					Analog[(int)CTRL_ANALOG.RY] = ps.ThumbSticks.Right.Y;
					Analog[(int)CTRL_ANALOG.LT] = ps.Triggers.Left;
					Analog[(int)CTRL_ANALOG.RT] = ps.Triggers.Right;
					now = Bit(CTRL.DUP, ps.DPad.Up == ButtonState.Pressed)
						| Bit(CTRL.DDOWN, ps.DPad.Down == ButtonState.Pressed)
						| Bit(CTRL.DRIGHT, ps.DPad.Right == ButtonState.Pressed)
						| Bit(CTRL.DLEFT, ps.DPad.Left == ButtonState.Pressed)
						| Bit(CTRL.START, ps.Buttons.Start == ButtonState.Pressed)
						| Bit(CTRL.BACK, ps.Buttons.Back == ButtonState.Pressed)
						| Bit(CTRL.LEFTSTICK, ps.Buttons.LeftStick == ButtonState.Pressed)
						| Bit(CTRL.RIGHTSTICK, ps.Buttons.RightStick == ButtonState.Pressed)
						| Bit(CTRL.LB, ps.Buttons.LeftShoulder == ButtonState.Pressed)
						| Bit(CTRL.RB, ps.Buttons.RightShoulder == ButtonState.Pressed)
						| Bit(CTRL.BIG, ps.Buttons.BigButton == ButtonState.Pressed)
						| Bit(CTRL.A, ps.Buttons.A == ButtonState.Pressed)
						| Bit(CTRL.B, ps.Buttons.B == ButtonState.Pressed)
						| Bit(CTRL.X, ps.Buttons.X == ButtonState.Pressed)
						| Bit(CTRL.Y, ps.Buttons.Y == ButtonState.Pressed);
					if (AnalogToPad)
					{
						// Past half-way the left stick also sets the D-pad bits, so menus follow it.
						now |= Bit(CTRL.DUP, ps.ThumbSticks.Left.Y > 0.5f)
							| Bit(CTRL.DDOWN, ps.ThumbSticks.Left.Y < -0.5f)
							| Bit(CTRL.DRIGHT, ps.ThumbSticks.Left.X > 0.5f)
							| Bit(CTRL.DLEFT, ps.ThumbSticks.Left.X < -0.5f);
					}
					break;
			}

			Just = now & ~Button;
			UnJust = Button & ~now;
			Button = now;
		}
	}
}
