/*
 * Runs one stage as a three-state machine. START_WAIT shows the stage banner for 180 updates.
 * MAIN_GAME starts the stage music and lets the right stick steer the camera. END_WAIT shows the
 * clear banner for 180 updates and then picks the next sequence. StageClear, being static,
 * switches any running stage into END_WAIT. Most state is static, so the new MainGame built for
 * the next stage inherits stage_num and score. Every update also moves the light, runs shots and
 * hit checks and rebuilds the shadow view around the hero.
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
    using System.Collections.Generic;

    internal class MainGame : Seq
    {
        /// <summary>
        /// Shared by all instances; LoadContent clears both lists so enemies and shots from the
        /// previous stage do not carry over.
        /// </summary>
        public static List<Figure> EnemyList = new List<Figure>();
        public static List<Figure> EnemyShotList = new List<Figure>();
        public static MAINGAME_STATE state;
        public static Hero Hero;
        /// <summary>
        /// Runs from 1 to 6. TitleGame resets it to 1, END_WAIT advances it, and reaching 7 hands
        /// off to Credit.
        /// </summary>
        public static int stage_num = 1;
        public static int score = 0;
        public static MapManage MapManager;
        public static Meter hero_meter;
        public static Meter enemy_meter;
        private static int counter;
        private Texture2D[] stage_start_tex;
        private Texture2D stage_clear_tex;
        /// <summary>
        /// Maps stage_num to both a map index and a music index. For example, stage_num 1 gives 3,
        /// so MapManage(3) and bgm_names[3].
        /// </summary>
        private int[] stage_num_tbl = new int[] { 0, 3, 1, 5, 2, 4, 6 };

        protected override void LoadContent()
        {
            FigureManage.DeleteAll();
            MeterManage.DeleteAll();
            EnemyList.Clear();
            EnemyShotList.Clear();
            MapManager = new MapManage(this.stage_num_tbl[stage_num]);
            Vector3 normal;
            Vector3 pos = new Vector3(0f, 0f, 0f);
            // The hero starts at the origin, raised to the height HeightCheck returns; the normal
            // is discarded.
            pos.Y = MapManage.HeightCheck(pos, out normal);
            Hero = new Hero(pos);
            ShotManage.Init();
            hero_meter = new Meter("1P Haggar", Meter.METER_KIND.HERO);
            hero_meter.face_tex = Program.game.Content.Load<Texture2D>(@"texture\heroface");
            hero_meter.InitLife(Hero);
            hero_meter.display_time = -1;
            enemy_meter = new Meter("1P Haggar", Meter.METER_KIND.ENEMY);
            enemy_meter.meter_length = 0;
            enemy_meter.display_time = 0;
            this.stage_start_tex = new Texture2D[6];
            this.stage_start_tex[0] = Program.game.Content.Load<Texture2D>(@"texture\StageStart");
            this.stage_start_tex[1] = Program.game.Content.Load<Texture2D>(@"texture\StageStart2");
            this.stage_start_tex[2] = Program.game.Content.Load<Texture2D>(@"texture\StageStart3");
            this.stage_start_tex[3] = Program.game.Content.Load<Texture2D>(@"texture\StageStart4");
            this.stage_start_tex[4] = Program.game.Content.Load<Texture2D>(@"texture\StageStart5");
            this.stage_start_tex[5] = Program.game.Content.Load<Texture2D>(@"texture\StageStart6");
            this.stage_clear_tex = Program.game.Content.Load<Texture2D>(@"texture\StageClear");
            // Starts the banner countdown. Music is stopped here and begins only when START_WAIT
            // ends.
            counter = 180;
            state = MAINGAME_STATE.START_WAIT;
            this.CameraInit();
            MyGame.StopBGM();
        }

        public static void StageClear()
        {
            // Reuses the shared counter, so the clear banner lasts 180 updates however long the
            // stage ran.
            counter = 180;
            state = MAINGAME_STATE.END_WAIT;
        }

        protected override void Update(GameTime gameTime)
        {
            switch (state)
            {
                case MAINGAME_STATE.START_WAIT:
                    counter--;
                    if (counter == 0)
                    {
                        state = MAINGAME_STATE.MAIN_GAME;
                        string[] bgm_names = new string[] { "", "rusted_bash", "blood", "motome", "kurikaesu", "dance", "rock" };
                        MyGame.PlayBGM(bgm_names[this.stage_num_tbl[stage_num]]);
                    }
                    break;

                case MAINGAME_STATE.END_WAIT:
                    counter--;
                    if (counter == 0)
                    {
                        MyGame.ScreenFade = 0f;
                        stage_num++;
                        // After the sixth stage, stage_num becomes 7 and the ending plays.
                        // Otherwise the next stage loads when not in trial mode, and Konyu loads
                        // in trial mode.
                        if (stage_num == 7)
                        {
                            MyGame.MainSeq = new Credit();
                            MyGame.MainSeq.LoadContents();
                            MyGame.PlayBGM("ending");
                        }
                        else if (!Guide.IsTrialMode)
                        {
                            MyGame.MainSeq = new MainGame();
                            MyGame.MainSeq.LoadContents();
                        }
                        else
                        {
                            MyGame.MainSeq = new Konyu();
                            MyGame.MainSeq.LoadContents();
                        }
                        GC.Collect();
                    }
                    break;
            }
            // The light orbits the Y axis. Its angle grows by elapsed seconds times
            // LightRotationSpeed, so the speed does not depend on update rate. A point at radius
            // LightRotationRadius and height LightHeight is then rotated by that angle.
            MyGame.lightRotation += ((float) gameTime.ElapsedGameTime.TotalSeconds) * MyGame.LightRotationSpeed;
            Matrix matrix = Matrix.CreateRotationY(MyGame.lightRotation);
            MyGame.lightPosition = new Vector3(MyGame.LightRotationRadius, MyGame.LightHeight, 0f);
            MyGame.lightPosition = Vector3.Transform(MyGame.lightPosition, matrix);
            MyGame.ScreenFade = 1f;
            ShotManage.Update(gameTime);
            ShotManage.HitCheckPunch();
            ShotManage.HitCheckEnemyFuttobiTaru();
            ShotManage.HitCheckEnemyFuttobiEnemy();
            ShotManage.HitCheckHeroFuttobiTaru();
            Vector3 target = new Vector3(Hero.pos.X, Hero.pos.Y, Hero.pos.Z);
            // The shadow view looks at the hero from 20 units out along each axis. The three
            // orthographic volumes are 3, 10 and 40 units square, with depth -200 to 200, and are
            // rebuilt every update as the hero moves.
            MyGame.ShadowView = (Matrix.CreateTranslation(0f, 0f, 0f) * Matrix.CreateLookAt(target + new Vector3(20f, 20f, 20f), target, Vector3.Up));
            MyGame.ShadowProjections[0] = Matrix.CreateOrthographic(3f, 3f, -200f, 200f);
            MyGame.ShadowProjections[1] = Matrix.CreateOrthographic(10f, 10f, -200f, 200f);
            MyGame.ShadowProjections[2] = Matrix.CreateOrthographic(40f, 40f, -200f, 200f);
            this.UpdateCamera(gameTime);
        }

        public override void ConstDraw()
        {
            MapManager.ConstDraw();
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice graphicsDevice = MyGame.graphics.GraphicsDevice;
            float aspectRatio = (float) graphicsDevice.Viewport.Width / graphicsDevice.Viewport.Height;
            Vector3 target = new Vector3(Hero.pos.X, Hero.pos.Y, Hero.pos.Z);
            Vector3 position = new Vector3(0f, 0f, MyGame.cameraDistance);
            // (0, 0, cameraDistance) is tilted about X by cameraArc, turned about Y by
            // cameraRotation and offset by the hero. With the defaults -31, 45 and 3.5, this gives
            // about hero + (2.12, 1.80, 2.12).
            Matrix matrix = ((Matrix.CreateTranslation(0f, 0f, 0f) * Matrix.CreateRotationX(MathHelper.ToRadians(MyGame.cameraArc))) * Matrix.CreateRotationY(MathHelper.ToRadians(MyGame.cameraRotation)));
            position = Vector3.Transform(position, matrix);
            position += target;
            MyGame.cameraPos = position;
            MyGame.cameraFoward = target - position;
            MyGame.cameraFoward.Normalize();
            // The look-at point is 1 unit above the hero, while cameraFoward points at the hero
            // position itself.
            MyGame.view = Matrix.CreateLookAt(position, target + new Vector3(0f, 1f, 0f), Vector3.Up);
            MyGame.projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, aspectRatio, 1f, 10000f);
        }

        public override void SpriteDrawsBefore3D()
        {
        }

        public override void SpriteDrawsAfter3D()
        {
            // The shared Message is cleared by setting Length to 0 before the score is appended.
            MyGame.Message.Length = 0;
            MyGame.Message.Append("SCORE ");
            MyGame.Message.AppendNumber(score);
            MyGame.DrawMessage(new Vector2(200f, 88f), MyGame.Message, MyGame.DMStyle.Fat, Color.Yellow);
            if (state == MAINGAME_STATE.START_WAIT)
            {
                MyGame.spriteBatch.Draw(this.stage_start_tex[stage_num - 1], new Rectangle(0, 0, MyGame.SCREEN_WIDTH, MyGame.SCREEN_HEIGHT), Color.White);
            }
            if (state == MAINGAME_STATE.END_WAIT)
            {
                MyGame.spriteBatch.Draw(this.stage_clear_tex, new Rectangle(0, 0, MyGame.SCREEN_WIDTH, MyGame.SCREEN_HEIGHT), Color.White);
            }
        }

        private void CameraInit()
        {
            MyGame.cameraArc = -31f;
            MyGame.cameraRotation = 45f;
            MyGame.cameraDistance = 3.5f;
        }

        private void UpdateCamera(GameTime gameTime)
        {
            if (state == MAINGAME_STATE.MAIN_GAME)
            {
                float totalMilliseconds = (float) gameTime.ElapsedGameTime.TotalMilliseconds;
                // Input is scaled by elapsed milliseconds times 0.25, so an Analog value of 1 held
                // for 16 ms moves 4 degrees. The arc is clamped to -80..-10 (-80 is the steepest
                // view), while rotation is unclamped.
                MyGame.cameraArc -= (CController.key[CController.mainpad].Analog[(int)CTRL_ANALOG.RY] * totalMilliseconds) * 0.25f;
                if (MyGame.cameraArc > -10f)
                {
                    MyGame.cameraArc = -10f;
                }
                else if (MyGame.cameraArc < -80f)
                {
                    MyGame.cameraArc = -80f;
                }
                MyGame.cameraRotation -= (CController.key[CController.mainpad].Analog[(int)CTRL_ANALOG.RX] * totalMilliseconds) * 0.25f;
            }
        }

        public enum MAINGAME_STATE
        {
            START_WAIT,
            MAIN_GAME,
            END_WAIT
        }
    }




}
