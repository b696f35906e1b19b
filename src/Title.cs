/*
 * Declares screen state enums. The title states list company-logo start, company logo, loading and
 * push-start phases, while the how-to-play and credit screens each have one MAIN state.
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
    public enum TITLE_STATE
    {
        COMPANY_LOGO_START,
        COMPANY_LOGO,
        LOADING,
        PUSH_START,
    };

    public enum HOWTOPLAY_STATE
    {
        MAIN,
    };

    public enum CREDIT_STATE
    {
        MAIN,
    };
}
