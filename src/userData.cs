/*
 * Declares KONYU_STATE with a single MAIN state, plus controller enums. CTRL names digital
 * buttons, CTRL_ANALOG names stick axes and triggers, and CTRL_DEVICE names an input source from
 * nothing, the keyboard or pads 0–3. Each MAX member equals the count of members before it, 16 and
 * 6.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;
using System.IO.IsolatedStorage;

namespace Gauntlet
{
    public enum KONYU_STATE {
        MAIN,
    };

    public enum CTRL
    {
        DUP,
        DDOWN,
        DRIGHT,
        DLEFT,
        START,
        BACK,
        LEFTSTICK,
        RIGHTSTICK,
        LB,
        RB,
        DUMMY,
        BIG,
        A,
        B,
        X,
        Y,
        MAX,
    }


    public enum CTRL_ANALOG
    {
        LX,
        LY,
        RX,
        RY,
        LT,
        RT,
        MAX,
    }

    public enum CTRL_DEVICE
    {
        NOTHING,
        KEYBOARD,
        PAD0,
        PAD1,
        PAD2,
        PAD3,
    };
}
