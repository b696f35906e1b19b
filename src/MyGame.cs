/*
 * Runs the game loop. Initialize opens the XACT audio engine and banks, and LoadContent builds the
 * fonts, the shared effect and every render target. Each frame, Update and Draw then drive the
 * current scene held in MainSeq. Update advances characters, meters, particles and emitters in
 * steps of 16 ms of elapsed time. Draw renders three shadow maps, then the scene into an offscreen
 * target, optionally builds a three-level bloom chain, and tone-maps the result to the screen
 * before sprites and meters go on top. Most state is public static, so scene classes reach the
 * device, camera, lights, sounds and text helpers directly.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Gauntlet
{
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public class MyGame : Microsoft.Xna.Framework.Game
    {
        public static GraphicsDeviceManager graphics;

        public static System.Text.StringBuilder DebugMessage0 = new System.Text.StringBuilder(32);
        public static System.Text.StringBuilder DebugMessage1 = new System.Text.StringBuilder(32);
        public static System.Text.StringBuilder DebugMessage2 = new System.Text.StringBuilder(32);
        public static System.Text.StringBuilder Message = new System.Text.StringBuilder(32);

        public enum DMStyle
        {
            Normal,
            Fat
        }

        private enum UpdateOrder
        {
            Demo,
            Debug,
            DebugCommand,
        }

        private enum DrawOrder
        {
            Demo,
            Debug,
            DebugCommand
        }

        public static Matrix view = Matrix.Identity;
        public static Matrix projection = Matrix.Identity;

        public static Vector3 cameraPos = Vector3.Zero;
        public static Vector3 cameraFoward;

        public static Vector4 lightColor = new Vector4(1, 1, 1, 1);
        public static Vector4 ambientLightColor = new Vector4(0.3f, 0.3f, 0.3f, 1);
        public static float shininess = 0.5f;
        public static float specularPower = 20.2f;

        public static float cameraArc = -10;
        public static float cameraRotation = 45;
        public static float cameraDistance = 500;
        public static float LightHeight = 600;
        public static float LightRotationRadius = 800;
        public static float LightRotationSpeed = 0.1f;
        public static float lightRotation = 0;
        public static Vector3 lightPosition = new Vector3(0.1f, 0, 0.1f);

        public static Matrix ShadowView;
        public static Matrix ShadowProjection1;
        public static Matrix ShadowProjection2;
        public static Matrix ShadowProjection3;
        /// <summary>
        /// The initializer copies the still-default matrix values into the array, so later writes
        /// to ShadowProjection1 to 3 do not change these slots.
        /// </summary>
        public static Matrix[] ShadowProjections = new Matrix[] { ShadowProjection1, ShadowProjection2, ShadowProjection3 };

        public static RenderTarget2D ShadowTarget1;
        public static RenderTarget2D ShadowTarget2;
        public static RenderTarget2D ShadowTarget3;
        /// <summary>
        /// Holds nulls until LoadContent stores the created targets in it; the shadow pass in Draw
        /// indexes this array rather than the separate fields.
        /// </summary>
        public static RenderTarget2D[] ShadowTargets = new RenderTarget2D[] { ShadowTarget1, ShadowTarget2, ShadowTarget3 };
        public static RenderTarget2D BloomTarget1;
        public static RenderTarget2D BloomTarget2;
        public static RenderTarget2D BloomTarget3;
        /// <summary>
        /// Filled in LoadContent alongside the fields, though Draw reads BloomTarget1 to 3
        /// directly.
        /// </summary>
        public static RenderTarget2D[] BloomTargets = new RenderTarget2D[] { BloomTarget1, BloomTarget2, BloomTarget3 };
        /// <summary>
        /// When true, Draw builds the bloom chain and the final pass uses the ToneMapWithBloom
        /// technique instead of ToneMap.
        /// </summary>
        public static Boolean BloomUseFlag = false;

        public static Effect CommonEffect;

        public static SpriteFont font;
        public static SpriteFont font2;
        public static SpriteBatch spriteBatch;

        /// <summary>
        /// Passed to the effect's ScreenFade parameter in every final pass; LoadContent sets it to
        /// 1.
        /// </summary>
        public static float ScreenFade = 0;

        public RenderTarget2D BackTarget;

        public static Random rand;
        /// <summary>
        /// Counts Update calls made while the window is active, because inactive frames return
        /// before the increment.
        /// </summary>
        public static int VBlankCnt = 0;


        public static Texture2D nonormal_tex;
        public static Texture2D white_tex;
        public static Texture2D black_tex;
        public static Texture2D ibl_tex;

        public static AudioEngine audioEngine = null;
        public static WaveBank waveBank = null;
        public static SoundBank soundBank = null;

        /// <summary>
        /// Only one background cue is tracked at a time; starting another stops and disposes the
        /// current one first.
        /// </summary>
        public static Cue BGMCue;

        /// <summary>
        /// Stops the old cue immediately rather than fading it, then takes a fresh cue from the
        /// sound bank, since a disposed cue cannot be replayed.
        /// </summary>
        public static void PlayBGM(String name) {
            if (BGMCue != null)
            {
                BGMCue.Stop(AudioStopOptions.Immediate);
                BGMCue.Dispose();
            }

            BGMCue = soundBank.GetCue(name);
            BGMCue.Play();

        }
        public static void StopBGM() {
            if (BGMCue != null)
            {
                BGMCue.Stop(AudioStopOptions.Immediate);
                BGMCue.Dispose();
                // Clearing the reference keeps a later PlayBGM or StopBGM from stopping and
                // disposing this cue a second time.
                BGMCue = null;
            }
        }
        /// <summary>
        /// PlayCue starts a one-shot cue and keeps no handle, so the sound cannot be stopped from
        /// here; PlaySE1 behaves the same way.
        /// </summary>
        public static void PlaySE0(String name)
        {
            soundBank.PlayCue(name);
        }
        public static void LoadSE(String name) {
            soundBank.GetCue(name).Dispose();
        }

        public static void PlaySE1(String name)
        {
            soundBank.PlayCue(name);
        }

        protected override void Initialize()
        {
            // The engine must exist before the wave and sound banks, which are built on it. All
            // three are ready before base.Initialize triggers LoadContent.
            audioEngine = new AudioEngine("Content\\sounds\\Sounds.xgs");
            waveBank = new WaveBank(audioEngine, "Content\\sounds\\Wave Bank.xwb");
            soundBank = new SoundBank(audioEngine, "Content\\sounds\\Sound Bank.xsb");




            rand = new Random();

            base.Initialize();
        }
        
       private IAsyncResult result;
       private Object stateobj;
       private Boolean GameSaveRequested = false;

       public MyGame()
        {
			  // The GraphicsDeviceManager has to be created in the constructor, before the device
			  // exists. The preferred size comes from the static SCREEN_WIDTH and SCREEN_HEIGHT,
			  // which are already set because static fields initialize before any instance is
			  // built.
			  graphics = new GraphicsDeviceManager(this);
			  Content.RootDirectory = "Content";

            graphics.PreferredBackBufferWidth = SCREEN_WIDTH;
            graphics.PreferredBackBufferHeight = SCREEN_HEIGHT;
            graphics.PreferMultiSampling = false;

            this.Components.Add(new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(this));
		   }

        public static int SCREEN_WIDTH = 1040;
        public static int SCREEN_HEIGHT = 608;

        /// <summary>
        /// Scene object whose LoadContents, Updates, Draws, ConstDraw and sprite hooks this class
        /// calls. It is created when the type is first initialized, before LoadContent runs.
        /// </summary>
        public static Seq MainSeq = new TitleGame();

        protected override void LoadContent()
        {
            font = Content.Load<SpriteFont>("font");
            font2 = Content.Load<SpriteFont>("font2");
            spriteBatch = new SpriteBatch(graphics.GraphicsDevice);

            CommonEffect = Content.Load<Effect>("effect\\Common");

            // Runs after the fonts, sprite batch and effect are loaded but before the render
            // targets and default textures exist.
            MainSeq.LoadContents();
            
            // Single-channel float maps of 1024 by 1024 with their own depth buffers, one for each
            // index passed to DrawFiguresShadow.
            ShadowTarget1 = new RenderTarget2D(graphics.GraphicsDevice, 1024, 1024, false, SurfaceFormat.Single, DepthFormat.Depth24);
            ShadowTarget2 = new RenderTarget2D(graphics.GraphicsDevice, 1024, 1024, false, SurfaceFormat.Single, DepthFormat.Depth24);
            ShadowTarget3 = new RenderTarget2D(graphics.GraphicsDevice, 1024, 1024, false, SurfaceFormat.Single, DepthFormat.Depth24);
            ShadowTargets[0] = ShadowTarget1;
            ShadowTargets[1] = ShadowTarget2;
            ShadowTargets[2] = ShadowTarget3;

            // Colour buffer the whole 3D pass renders into, with 2x multisampling. DiscardContents
            // means its pixels are not kept once it is bound again, so it is read as a texture
            // right after being unbound. Color rather than Rgba1010102, which MonoGame's OpenGL
            // backend creates as an integer texture that samples black.
            BackTarget = new RenderTarget2D(graphics.GraphicsDevice, SCREEN_WIDTH, SCREEN_HEIGHT, false, SurfaceFormat.Color, DepthFormat.Depth24, 2, RenderTargetUsage.DiscardContents);


            // Bloom chain at half, quarter and eighth size. At 1040 by 608 these are 520 by 304,
            // 260 by 152 and 130 by 76, with integer division dropping any remainder.
            BloomTarget1 = new RenderTarget2D(graphics.GraphicsDevice, SCREEN_WIDTH / 2, SCREEN_HEIGHT / 2, false, SurfaceFormat.Color, DepthFormat.Depth24, 0, RenderTargetUsage.DiscardContents);
            BloomTarget2 = new RenderTarget2D(graphics.GraphicsDevice, SCREEN_WIDTH / 4, SCREEN_HEIGHT / 4, false, SurfaceFormat.Color, DepthFormat.Depth24, 0, RenderTargetUsage.DiscardContents);
            BloomTarget3 = new RenderTarget2D(graphics.GraphicsDevice, SCREEN_WIDTH / 8, SCREEN_HEIGHT / 8, false, SurfaceFormat.Color, DepthFormat.Depth24, 0, RenderTargetUsage.DiscardContents);
            BloomTargets[0] = BloomTarget1;
            BloomTargets[1] = BloomTarget2;
            BloomTargets[2] = BloomTarget3;

            //デフォルトのマテリアル
            nonormal_tex = Content.Load<Texture2D>("texture\\nonormal");
            white_tex = Content.Load<Texture2D>("texture\\white");
            black_tex = Content.Load<Texture2D>("texture\\black");
            ibl_tex = Content.Load<Texture2D>("texture\\ibl_tex");

            ParticleManage.Init();
            ScreenFade = 1;
        }

        protected override void Update(GameTime gameTime)
        {
            // While the window is inactive, the scene, input, simulation and audio updates are all
            // skipped, which freezes the game.
            if (!IsActive)
            {
                base.Update(gameTime);
                return;
            }


            
            // The scene updates before the pads are polled, so it sees key states as they were
            // after the previous frame's CController.Update.
            MainSeq.Updates(gameTime);
            CController.Update();

            HandleInput();

            // Milliseconds is only the millisecond part of the elapsed time. With 33 ms elapsed
            // the loop runs 2 steps, and under 16 ms it runs none; the remainder is dropped rather
            // than carried into the next frame.
            int loop = gameTime.ElapsedGameTime.Milliseconds / 16;
            for (int i = 0; i < loop; i++) {
                FigureManage.UpdateFigures(gameTime);
                FigureManage.Deletes();

                MeterManage.UpdateMeters(gameTime);
                MeterManage.Deletes();

                ParticleManage.Update(gameTime);

                PEmitterManage.UpdateEmitters(gameTime);
                PEmitterManage.Deletes();

            }
            
            // The XACT engine needs regular updates for cues to play and finish; here it runs once
            // per active frame.
            audioEngine.Update();
            VBlankCnt++;

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {


            // SpriteBatch calls at the end of the previous frame leave alpha blending and no depth
            // test set, so opaque blending and normal depth are restored before the shadow pass.
            GraphicsDevice.BlendState = BlendState.Opaque;
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;

            for (int i = 0; i < 3; i++)
            {
                GraphicsDevice.SetRenderTarget(ShadowTargets[i]);
                // Clearing to white fills every texel with 1.0 wherever no shadow caster is drawn.
                GraphicsDevice.Clear(Color.White);

                FigureManage.DrawFiguresShadow(i);
            }
            // Moving off the last shadow target lets all three shadow maps be sampled as textures
            // in the scene pass.
            GraphicsDevice.SetRenderTarget(BackTarget);

            GraphicsDevice.Clear(Microsoft.Xna.Framework.Color.CornflowerBlue);



            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

            // Background sprites are drawn first so the 3D pass draws over them.
            MainSeq.SpriteDrawsBefore3D();


            spriteBatch.End();

            //3D 描画
            MainSeq.Draws(gameTime);
            
            // Opaque figures are drawn first, then the scene's ConstDraw, then alpha figures and
            // particles, so see-through objects blend over what is already there.
            FigureManage.DrawFigures();
            MainSeq.ConstDraw();
            


            FigureManage.DrawFiguresAlpha();
            ParticleManage.Draw();
            

            //ブルーム 処理
            if (BloomUseFlag)
            {
                GraphicsDevice.SetRenderTarget(BloomTarget1);

                // Bright pass: BackTarget is scaled down to half size through the GetBrightMap
                // technique.
                CommonEffect.CurrentTechnique = CommonEffect.Techniques["GetBrightMap"];

                spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, CommonEffect);

                spriteBatch.Draw(BackTarget, new Rectangle(0, 0, BloomTarget1.Width, BloomTarget1.Height), Color.White);

                spriteBatch.End();

                GraphicsDevice.SetRenderTarget(BloomTarget2);

                CommonEffect.CurrentTechnique = CommonEffect.Techniques["Gaus"];
                // GausWidth and GausHeight take the size of the source being read, not the target.
                // At the default screen this is 520 by 304.
                CommonEffect.Parameters["GausWidth"].SetValue(BloomTarget1.Width);
                CommonEffect.Parameters["GausHeight"].SetValue(BloomTarget1.Height);

                spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, CommonEffect);

                spriteBatch.Draw(BloomTarget1, new Rectangle(0, 0, BloomTarget2.Width, BloomTarget2.Height), Color.White);

                spriteBatch.End();

                GraphicsDevice.SetRenderTarget(BloomTarget3);

                // The second blur step halves the size again, reading the 260 by 152 map into the
                // 130 by 76 target.
                CommonEffect.CurrentTechnique = CommonEffect.Techniques["Gaus"];
                CommonEffect.Parameters["GausWidth"].SetValue(BloomTarget2.Width);
                CommonEffect.Parameters["GausHeight"].SetValue(BloomTarget2.Height);

                spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, CommonEffect);

                spriteBatch.Draw(BloomTarget2, new Rectangle(0, 0, BloomTarget3.Width, BloomTarget3.Height), Color.White);

                spriteBatch.End();
            }

            // Returning to the back buffer unbinds the last bloom or scene target, so it can be
            // sampled in the tone-map pass.
            GraphicsDevice.SetRenderTarget(null);

            //out put
            string name = "ToneMap";

            if (BloomUseFlag)
            {
                name = "ToneMapWithBloom";
            }

            CommonEffect.CurrentTechnique = CommonEffect.Techniques[name];


            CommonEffect.Parameters["ScreenFade"].SetValue(ScreenFade);
            // The three bloom maps are bound even when bloom is off; only the technique choice
            // above differs between the two cases.
            CommonEffect.Parameters["OffTexture1"].SetValue(BloomTarget1);
            CommonEffect.Parameters["OffTexture2"].SetValue(BloomTarget2);
            CommonEffect.Parameters["OffTexture3"].SetValue(BloomTarget3);
            


            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, CommonEffect);

            // The tone-mapped scene is stretched over the whole window. Everything drawn after
            // this uses a plain sprite batch without CommonEffect, so ScreenFade and bloom do not
            // apply to text and meters.
            spriteBatch.Draw(BackTarget, new Rectangle(0, 0, SCREEN_WIDTH, SCREEN_HEIGHT), Color.White);

            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);


            MainSeq.SpriteDrawsAfter3D();


            MeterManage.DrawMeters();


            spriteBatch.End();

            base.Draw(gameTime);
        }
        
		/// <summary>
		/// Draws a black copy offset one pixel down and right, then the white text on top, giving a
		/// drop shadow. It must be called between spriteBatch Begin and End.
		/// </summary>
		public static void DrawMessage(Vector2 pos, String msg)
		{
			spriteBatch.DrawString(font, msg, pos + new Vector2(1, 1), Color.Black);
			spriteBatch.DrawString(font, msg, pos, Color.White);
		}

        public static void DrawMessage(Vector2 pos, StringBuilder msg, DMStyle Style, Color col)
        {
            DrawMessage(font, pos, msg, Style, col);
        }
        /// <summary>
        /// Same as the DrawMessage overload above, but uses font2 instead of font.
        /// </summary>
        public static void DrawMessage2(Vector2 pos, StringBuilder msg, DMStyle Style, Color col)
        {
            DrawMessage(font2, pos, msg, Style, col);
        }

        public static void DrawMessage(SpriteFont font, Vector2 pos, StringBuilder msg, MyGame.DMStyle Style, Color col)
        {
            Style = MyGame.DMStyle.Normal;          
            
            switch (Style)
            {
                case MyGame.DMStyle.Normal:
                    // The black copy goes first so the coloured text covers most of it, leaving a
                    // thin shadow below and to the right.
                    spriteBatch.DrawString(font, msg, pos + new Vector2(1, 1), Color.Black);
                    spriteBatch.DrawString(font, msg, pos, col);
                    break;
                case MyGame.DMStyle.Fat:
                    spriteBatch.DrawString(font, msg, pos + new Vector2(2, 2), Color.Black);
                    spriteBatch.DrawString(font, msg, pos + new Vector2(3, 3), Color.Black);
                    spriteBatch.DrawString(font, msg, pos + new Vector2(2, 3), Color.Black);
                    spriteBatch.DrawString(font, msg, pos + new Vector2(3, 2), Color.Black);
                    spriteBatch.DrawString(font, msg, pos, col);
                    spriteBatch.DrawString(font, msg, pos + new Vector2(1, 1), col);
                    spriteBatch.DrawString(font, msg, pos + new Vector2(0, 1), col);
                    spriteBatch.DrawString(font, msg, pos + new Vector2(1, 0), col);
                    break;
            }
        }

        public static void DrawMessage(Vector2 pos, StringBuilder msg)
        {
            // Shorthand for white text in the Normal style with the first font.
            DrawMessage(pos, msg, MyGame.DMStyle.Normal, Color.White);
        }




		private void HandleInput()
        {

        }

        static long last_total_memory = GC.GetTotalMemory(false);

        public static StringBuilder stringBuilder = new StringBuilder(16);
    }
}
