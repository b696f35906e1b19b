/*
 * Shows a full-screen credits image after clearing all figures, meters, emitters and particles,
 * and waits for a press on the main pad to return to the title sequence. LoadContent must run
 * before Update and SpriteDrawsBefore3D, since it loads the texture and sets the state they read.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion


namespace Gauntlet
{
    #region Credit

    public class Credit : Seq
    {
        private Texture2D credit_tex;

        private CREDIT_STATE state;
        protected override void LoadContent()
        {
            FigureManage.DeleteAll();
            MeterManage.DeleteAll();
            PEmitterManage.DeleteAll();
            ParticleManage.DeleteAll();

            credit_tex = Program.game.Content.Load<Texture2D>("texture\\Credit");
            MyGame.ScreenFade = 1.0f;
            state = CREDIT_STATE.MAIN;
        }


        protected override void Update(GameTime gameTime)
        {
            switch (state)
            {
                case CREDIT_STATE.MAIN:
                    // Any button in the 0x3010 mask that was just pressed on the main pad leaves
                    // the credits.
                    if ((CController.key[CController.mainpad].Just & 0x3010u) != 0)
                    {
                        // stage_num is read before the title sequence is created and loaded; when
                        // it was 7 the music stops and the title keeps its own starting state,
                        // otherwise the title opens straight at PUSH_START.
                        int old_stage_num = MainGame.stage_num;
                        MyGame.soundBank.PlayCue("start_pushed");
                        MyGame.MainSeq = new TitleGame();
                        MyGame.MainSeq.LoadContents();
                        if (old_stage_num != 7)
                            ((TitleGame)MyGame.MainSeq).state = TITLE_STATE.PUSH_START;
                        else
                            MyGame.StopBGM();

                    }
                    break;
            }
            return;
        }


        protected override void Draw(GameTime gameTime)
        {

        }
        public override void SpriteDrawsBefore3D()
        {
            switch (state)
            {
                case CREDIT_STATE.MAIN:
                    // The 128 grey tint draws the image at about half brightness over the whole
                    // screen.
                    MyGame.spriteBatch.Draw(credit_tex, new Rectangle(0, 0, MyGame.SCREEN_WIDTH, MyGame.SCREEN_HEIGHT), new Color(128, 128, 128));
                    break;
            }
        }
    }
    #endregion
}
