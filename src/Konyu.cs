/*
 * Reached from MainGame after a stage is cleared in trial mode: stops the music, shows one
 * full-screen texture and lets the main pad either return to the title or open the marketplace. On
 * any update where Guide.IsTrialMode is false, it starts a new MainGame instead, without waiting
 * for input. MainGame.stage_num is not changed here, so that MainGame continues from the stage
 * number already advanced.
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

    public class Konyu : Seq
    {
        private Texture2D konyu_tex;
        private KONYU_STATE state;

        protected override void LoadContent()
        {
            FigureManage.DeleteAll();
            MeterManage.DeleteAll();
            PEmitterManage.DeleteAll();
            ParticleManage.DeleteAll();
            this.konyu_tex = Program.game.Content.Load<Texture2D>(@"texture\konyu");
            MyGame.ScreenFade = 1f;
            this.state = KONYU_STATE.MAIN;
            MyGame.StopBGM();
        }

        protected override void Update(GameTime gameTime)
        {
            if (Guide.IsTrialMode)
            {
                switch (this.state)
                {
                    case KONYU_STATE.MAIN:
                        // 0x2000 is tested before 0x4000, so if both bits arrive in one update
                        // only the return happens. The TitleGame starts from COMPANY_LOGO_START
                        // because its state is not overridden.
                        if ((CController.key[CController.mainpad].Just & 0x2000) != 0)
                        {
                            MyGame.soundBank.PlayCue("start_pushed");
                            MyGame.MainSeq = new TitleGame();
                            MyGame.MainSeq.LoadContents();
                        }
                        else if (((CController.key[CController.mainpad].Just & 0x4000) != 0) && Guide.IsTrialMode)
                        {
                            Guide.ShowMarketplace(PlayerIndex.One);
                        }
                        break;
                }
            }
            else
            {
                // Taken on the first update where trial mode is off, with no button press needed.
                MyGame.MainSeq = new MainGame();
                MyGame.MainSeq.LoadContents();
            }
        }

        protected override void Draw(GameTime gameTime)
        {
        }

        public override void SpriteDrawsBefore3D()
        {
            switch (this.state)
            {
                case KONYU_STATE.MAIN:
                    MyGame.spriteBatch.Draw(this.konyu_tex, new Rectangle(0, 0, MyGame.SCREEN_WIDTH, MyGame.SCREEN_HEIGHT), new Color(0x80, 0x80, 0x80));
                    break;
            }
        }



    }




}
