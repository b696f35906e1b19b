/*
 * Drives start-up and the menu through TITLE_STATE. COMPANY_LOGO_START starts a looping video, and
 * COMPANY_LOGO shows it for 204 updates. LOADING loads models, textures and sound effects in ten
 * batches, one whenever VBlankCnt is a multiple of 8. PUSH_START runs a three-entry menu.
 * SpriteDrawsBefore3D draws from resources that Update created for the current state. The chosen
 * entry becomes MyGame.MainSeq, and the pad that chose it becomes CController.mainpad.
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
    using System;

    public class TitleGame : Seq
    {
        private Texture2D title_tex;
        private Texture2D cur_tex;
        private Texture2D how_to_play_tex;
        public TITLE_STATE state;
        private int ldid;
        private int counter;
        /// <summary>
        /// Static, so the cursor keeps its position across TitleGame instances; for example, after
        /// returning from Howtoplay it still points at entry 1.
        /// </summary>
        private static int cur_pos = 0;
        private Video company_movie;
        private VideoPlayer videoPlayer;

        protected override void LoadContent()
        {
            this.title_tex = Program.game.Content.Load<Texture2D>(@"texture\title");
            this.cur_tex = Program.game.Content.Load<Texture2D>(@"texture\TitleCur");
            this.how_to_play_tex = Program.game.Content.Load<Texture2D>(@"texture\HowToPlay");
            this.company_movie = Program.game.Content.Load<Video>(@"wmv\EvvaNo");
            MyGame.ScreenFade = 1f;
            // Any path back to the title restarts play at stage 1.
            MainGame.stage_num = 1;
            this.state = TITLE_STATE.COMPANY_LOGO_START;
        }

        protected override void Update(GameTime gameTime)
        {
            switch (this.state)
            {
                case TITLE_STATE.COMPANY_LOGO_START:
                    // This state lasts one update; the player is created here rather than in
                    // LoadContent.
                    this.videoPlayer = new VideoPlayer();
                    this.videoPlayer.Play(this.company_movie);
                    this.videoPlayer.IsLooped = true;
                    this.state = TITLE_STATE.COMPANY_LOGO;
                    return;

                case TITLE_STATE.COMPANY_LOGO:
                    this.counter++;
                    // counter starts at 0 and passes 203 on the 204th update. The player is
                    // disposed in the same update that leaves COMPANY_LOGO, so SpriteDrawsBefore3D
                    // never asks a disposed player for a texture.
                    if (this.counter > 203)
                    {
                        this.videoPlayer.Dispose();
                        this.state = TITLE_STATE.LOADING;
                    }
                    return;

                case TITLE_STATE.LOADING:
                    // One batch per eighth VBlankCnt spreads the loading across updates, so the
                    // loading screen keeps drawing between batches. The results are discarded, and
                    // ContentManager returns the cached assets when the same names are loaded
                    // later.
                    if ((MyGame.VBlankCnt % 8) == 0)
                    {
                        // The post-increment runs case ldid and leaves ldid one higher, so after
                        // case 9 it equals 10.
                        switch (this.ldid++)
                        {
                            case 0:
                                Program.game.Content.Load<Model>(@"fbx\enemy0");
                                Program.game.Content.Load<Texture>(@"texture\Enemy1_NRM");
                                Program.game.Content.Load<Texture>(@"texture\Enemy1_SPEC");
                                Program.game.Content.Load<Model>(@"fbx\boss0");
                                Program.game.Content.Load<Texture>(@"texture\Boss0_NRM");
                                Program.game.Content.Load<Texture>(@"texture\Boss0_SPEC");
                                break;

                            case 1:
                                Program.game.Content.Load<Model>(@"fbx\boss2");
                                Program.game.Content.Load<Model>(@"fbx\boss3");
                                Program.game.Content.Load<Model>(@"fbx\enemy2");
                                Program.game.Content.Load<Texture>(@"texture\Enemy2_NRM");
                                Program.game.Content.Load<Texture>(@"texture\Enemy2_SPEC");
                                break;

                            case 2:
                                Program.game.Content.Load<Model>(@"fbx\enemy3");
                                Program.game.Content.Load<Texture>(@"texture\Enemy3_NRM");
                                Program.game.Content.Load<Texture>(@"texture\Enemy3_SPEC");
                                break;

                            case 3:
                                Program.game.Content.Load<Model>(@"fbx\enemy4");
                                Program.game.Content.Load<Texture>(@"texture\Enemy4_NRM");
                                Program.game.Content.Load<Texture>(@"texture\Enemy4_SPEC");
                                break;

                            case 4:
                                Program.game.Content.Load<Model>(@"fbx\stage1_nm");
                                Program.game.Content.Load<Model>(@"fbx\stage1col");
                                Program.game.Content.Load<Model>(@"fbx\stage1shadow");
                                break;

                            case 5:
                                Program.game.Content.Load<Model>(@"fbx\stage2_nm");
                                Program.game.Content.Load<Model>(@"fbx\stage2col");
                                Program.game.Content.Load<Model>(@"fbx\stage2shadow");
                                Program.game.Content.Load<Model>(@"fbx\shot");
                                MyGame.LoadSE("naguru");
                                MyGame.LoadSE("nagurare");
                                MyGame.LoadSE("special");
                                break;

                            case 6:
                                Program.game.Content.Load<Model>(@"fbx\stage3_nm");
                                Program.game.Content.Load<Model>(@"fbx\stage3col");
                                Program.game.Content.Load<Model>(@"fbx\stage3shadow");
                                break;

                            case 7:
                                Program.game.Content.Load<Model>(@"fbx\stage4_nm");
                                Program.game.Content.Load<Model>(@"fbx\stage4col");
                                Program.game.Content.Load<Model>(@"fbx\stage4shadow");
                                break;

                            case 8:
                                Program.game.Content.Load<Model>(@"fbx\stage5_nm");
                                Program.game.Content.Load<Model>(@"fbx\stage5col");
                                Program.game.Content.Load<Model>(@"fbx\stage5shadow");
                                break;

                            case 9:
                                Program.game.Content.Load<Model>(@"fbx\stage6_nm");
                                Program.game.Content.Load<Model>(@"fbx\stage6col");
                                Program.game.Content.Load<Model>(@"fbx\stage6shadow");
                                break;
                        }
                        // ldid is never reset, so this instance cannot enter LOADING again.
                        if (this.ldid == 10)
                        {
                            this.state = TITLE_STATE.PUSH_START;
                            MyGame.PlayBGM("title");
                        }
                    }
                    return;

                case TITLE_STATE.PUSH_START:
                    // Pads 0 to 3 are polled, and the first with a bit of mask 0x1010 in Just
                    // wins; later pads are not checked in that update.
                    int pad;
                    for (pad = 0; pad < 4; pad++)
                    {
                        if ((CController.key[pad].Just & 0x1010) != 0)
                        {
                            MyGame.soundBank.PlayCue("start_pushed");
                            MyGame.ScreenFade = 0f;
                            CController.mainpad = pad;
                            // Entry 0 starts MainGame, 1 starts Howtoplay and 2 starts Credit.
                            // Only entry 0 zeroes the score.
                            switch (cur_pos)
                            {
                                case 0:
                                    MyGame.MainSeq = new MainGame();
                                    MyGame.MainSeq.LoadContents();
                                    MainGame.score = 0;
                                    break;

                                case 1:
                                    MyGame.MainSeq = new Howtoplay();
                                    MyGame.MainSeq.LoadContents();
                                    break;

                                case 2:
                                    MyGame.MainSeq = new Credit();
                                    MyGame.MainSeq.LoadContents();
                                    break;
                            }
                            GC.Collect();
                            return;
                        }
                    }
                    // Reached only when no pad selected an entry. Per pad, bit 1 decrements
                    // cur_pos down to 0, or else bit 2 increments it up to 2, so two pads can move
                    // the cursor twice in one update.
                    for (pad = 0; pad < 4; pad++)
                    {
                        if ((CController.key[pad].Just & 1) != 0)
                        {
                            if (cur_pos != 0)
                            {
                                cur_pos--;
                            }
                        }
                        else if (((CController.key[pad].Just & 2) != 0) && (cur_pos != 2))
                        {
                            cur_pos++;
                        }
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
                case TITLE_STATE.COMPANY_LOGO:
                    // Draws the video player's current frame stretched to the full screen.
                    MyGame.spriteBatch.Draw(this.videoPlayer.GetTexture(), new Rectangle(0, 0, MyGame.SCREEN_WIDTH, MyGame.SCREEN_HEIGHT), new Color(0x80, 0x80, 0x80));
                    break;

                case TITLE_STATE.LOADING:
                    MyGame.spriteBatch.Draw(this.how_to_play_tex, new Rectangle(0, 0, MyGame.SCREEN_WIDTH, MyGame.SCREEN_HEIGHT), new Color(0x80, 0x80, 0x80));
                    break;

                case TITLE_STATE.PUSH_START:
                    MyGame.spriteBatch.Draw(this.title_tex, new Rectangle(0, 0, MyGame.SCREEN_WIDTH, MyGame.SCREEN_HEIGHT), new Color(0x80, 0x80, 0x80));
                    // The cursor's y is cur_pos * 46 + 378, so entries 0, 1 and 2 place the 32x32
                    // cursor at y 378, 424 and 470.
                    MyGame.spriteBatch.Draw(this.cur_tex, new Rectangle(304, (cur_pos * 46) + 410 - 32, 32, 32), new Color(0x80, 0x80, 0x80));
                    break;
            }
            if (this.state == TITLE_STATE.LOADING)
            {
                // Shows ldid * 100 / 9 to one decimal: 0.0% before the first batch, 11.1% after
                // it, and 100.0% after nine batches. The tenth batch switches state in the same
                // update, so 111.1% is never drawn.
                MyGame.DrawMessage(new Vector2(470f, 464f), "Loading..." + ((this.ldid * 100) / 9f).ToString("f1") + "%");
            }
        }




    }




}
