/*
 * Shows one full-screen texture and waits for a press on the main pad, then goes back to the title
 * sequence. LoadContent first empties the figure, meter, emitter and particle managers. The title
 * is re-entered at TITLE_STATE.PUSH_START, so TitleGame's video and batched loading steps are
 * skipped on the way back.
 */
namespace Gauntlet
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;
    using SkinnedModel;

    public class Howtoplay : Seq
    {
        private Texture2D howtoplay_tex;
        private HOWTOPLAY_STATE state;

        protected override void LoadContent()
        {
            FigureManage.DeleteAll();
            MeterManage.DeleteAll();
            PEmitterManage.DeleteAll();
            ParticleManage.DeleteAll();
            this.howtoplay_tex = Program.game.Content.Load<Texture2D>(@"texture\HowToPlay");
            MyGame.ScreenFade = 1f;
            this.state = HOWTOPLAY_STATE.MAIN;
        }

        protected override void Update(GameTime gameTime)
        {
            switch (this.state)
            {
                case HOWTOPLAY_STATE.MAIN:
                    // Only CController.mainpad is read, and any bit of mask 0x3010 in Just
                    // triggers the return.
                    if ((CController.key[CController.mainpad].Just & 0x3010) != 0)
                    {
                        MyGame.soundBank.PlayCue("start_pushed");
                        MyGame.MainSeq = new TitleGame();
                        // The state is overwritten only after LoadContents, because
                        // TitleGame.LoadContent sets it to COMPANY_LOGO_START and would undo an
                        // earlier assignment.
                        MyGame.MainSeq.LoadContents();
                        ((TitleGame) MyGame.MainSeq).state = TITLE_STATE.PUSH_START;
                    }
                    break;
            }
        }

        protected override void Draw(GameTime gameTime)
        {
        }

        public override void SpriteDrawsBefore3D()
        {
            switch (this.state)
            {
                case HOWTOPLAY_STATE.MAIN:
                    // Draw is empty, so this full-screen texture with a 0x80 grey tint is all this
                    // screen renders.
                    MyGame.spriteBatch.Draw(this.howtoplay_tex, new Rectangle(0, 0, MyGame.SCREEN_WIDTH, MyGame.SCREEN_HEIGHT), new Color(0x80, 0x80, 0x80));
                    break;
            }
        }



    }




}
