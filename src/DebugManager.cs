/*
 * Game component that owns debug drawing resources and makes itself reachable through the game's
 * service container. It starts disabled and hidden, so it neither updates nor draws until a caller
 * turns it on. LoadContent creates the sprite batch, loads the font through its own content
 * manager rooted at Content/Debug, and builds a 1x1 white texture that SpriteBatch can stretch and
 * tint.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace Gauntlet
{
    public class DebugManager : DrawableGameComponent
    {
        ContentManager content;
        SpriteBatch spritebatch;
        Texture2D whiteTexture;
        SpriteFont debugFont;

        public ContentManager Content
        {
            get { return content; }
        }
        public SpriteBatch SpriteBatch
        {
            get { return spritebatch; }
        }
        public Texture2D WhiteTexture
        {
            get { return whiteTexture; }
        }
        public SpriteFont DebugFont
        {
            get { return debugFont; }
        }

        public DebugManager(Game game)
            : base(game)
        {
            // Registered under its own type, so other code can fetch it with
            // Game.Services.GetService.
            game.Services.AddService(typeof(DebugManager), this);
            content = new ContentManager(game.Services);
            content.RootDirectory = "Content/Debug";
            Enabled = false;
            Visible = false;
        }

        protected override void LoadContent()
        {
            spritebatch = new SpriteBatch(GraphicsDevice);

            debugFont = content.Load<SpriteFont>("DebugFont");
            this.whiteTexture = new Texture2D(this.GraphicsDevice, 1, 1);
            Color[] colors = { Color.White };
            this.whiteTexture.SetData<Color>(colors);
            base.LoadContent();
        }
    }
}
