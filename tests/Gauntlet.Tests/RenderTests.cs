/*
 * Effects and rendering on stage 1 (map 3): particles from hits, the special and the stage's emitters; the shadow maps,
 * scene target, bloom chain and tone map with fade as they reach the screen; and ParticleManage's pool.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static Gauntlet.Tests.GameHarness;
using K = Gauntlet.Particle.PARTICLE_KIND;

namespace Gauntlet.Tests.Game
{
    /// <summary>
    /// These tests run on a stage and read ParticleManage's private arrays and the render targets
    /// to see what reaches the screen.
    /// </summary>
    public class RenderTests
    {
        /// <summary>
        /// EnterStage waits out the start picture, so the state must already be MAIN_GAME.
        /// </summary>
        static void Stage()
        {
            EnterStage();
            Assert.Equal(MainGame.MAINGAME_STATE.MAIN_GAME, MainGame.state);
        }

        /// <summary>
        /// The first ParticleMax entries of indexs are taken as the indices of live particles in
        /// particles.
        /// </summary>
        static Particle[] Live()
        {
            var f = BindingFlags.NonPublic | BindingFlags.Static;
            var all = (Particle[])typeof(ParticleManage).GetField("particles", f).GetValue(null);
            var index = (int[])typeof(ParticleManage).GetField("indexs", f).GetValue(null);
            return index.Take(ParticleManage.ParticleMax).Select(i => all[i]).ToArray();
        }

        /// <summary>
        /// Only x and z are compared, within 2 units, so height is ignored.
        /// </summary>
        static bool Near(Particle p, float x, float z) => Math.Abs(p.pos.X - x) < 2 && Math.Abs(p.pos.Z - z) < 2;

        static T[] Read<T>(Texture2D t) where T : struct
        {
            var data = new T[t.Width * t.Height];
            t.GetData(data);
            // After the read, texture slot 0 is left unbound.
            Program.game.GraphicsDevice.Textures[0] = null;
            return data;
        }

        [Fact]
        public void HitsSpecialAndStageEmittersMakeParticles()
        {
            GameHarness.Run(game =>
            {
                Stage();
                // Before any hit, the stage's emitters give smoke near (-15, -5) and water near
                // (15, 5), and there is no fire.
                Assert.Contains(Live(), p => p.kind == K.SMOKE && Near(p, -15, -5));
                Assert.Contains(Live(), p => p.kind == K.WATER && Near(p, 15, 5));
                Assert.DoesNotContain(Live(), p => p.kind == K.FIRE);

                Hero hero = MainGame.Hero;
                Enemy enemy = MainGame.EnemyList.OfType<Enemy>().First();
                // The enemy is put 0.45 from the hero along a direction turned by the hero's rot.Y
                // less a right angle. The attack on X is then expected to hurt it and leave fire
                // within 1 unit of it.
                enemy.pos = hero.pos + Vector3.Transform(new Vector3(0, 0, 0.45f), Matrix.CreateRotationY(hero.rot.Y - MathHelper.PiOver2));
                GameHarness.Hold(Keys.X);
                Frames(2);
                GameHarness.Hold();
                Assert.True(enemy.life < enemy.max_life);
                Assert.Contains(Live(), p => p.kind == K.FIRE && (p.pos - enemy.pos).Length() < 1);

                Frames(40);
                // After 40 idle frames, holding B is expected to put the hero in SPECIAL within
                // three frames.
                GameHarness.Hold(Keys.B);
                Frames(3);
                Assert.Equal(Hero.HERO_STATE.SPECIAL, hero.state);
                // this frame's flames sit on bones 10 and 20 of its pose
                var qt = hero.animationPlayer.GetWorldTransforms();
                // Distances from the hero are compared with bone translation lengths, so the check
                // does not depend on which way the hero faces.
                var burn = Live().Where(p => p.kind == K.BURN).Select(p => (p.pos - hero.pos).Length()).ToArray();
                Assert.Contains(burn, d => Math.Abs(d - qt[10].Translation.Length()) < 1e-3);
                Assert.Contains(burn, d => Math.Abs(d - qt[20].Translation.Length()) < 1e-3);
            });
        }

        /// <summary>
        /// Once added to Components, this component zeroes the fade on every frame after that.
        /// </summary>
        class FadeOut : GameComponent
        {
            public FadeOut(Microsoft.Xna.Framework.Game game) : base(game) { }
            // runs after the scene's Update (which sets the fade to 1) and before Draw
            public override void Update(GameTime gameTime) => MyGame.ScreenFade = 0;
        }

        [Fact]
        public void ShadowsSceneBloomAndFadeReachTheScreen()
        {
            GameHarness.Run(game =>
            {
                Stage();
                foreach (RenderTarget2D shadow in MyGame.ShadowTargets)
                {
                    float[] depth = Read<float>(shadow);
                    // With 1024 texels a row, rows 448 to 575 must hold something nearer than the
                    // cleared depth of 1, which is still at texel 0.
                    Assert.Contains(depth.Skip(1024 * 448).Take(1024 * 128), d => d < 1);
                    Assert.Equal(1f, depth[0]);
                }
                var screen = new Color[MyGame.SCREEN_WIDTH * MyGame.SCREEN_HEIGHT];
                game.GraphicsDevice.GetBackBufferData(screen);
                // Row 20, column 900 shows the clear colour, CornflowerBlue, while the centre
                // shows neither that nor black.
                Assert.Equal(Color.CornflowerBlue, screen[20 * MyGame.SCREEN_WIDTH + 900]);
                // The index is row SCREEN_HEIGHT / 2 times the width, plus half the width.
                int centre = MyGame.SCREEN_HEIGHT / 2 * MyGame.SCREEN_WIDTH + MyGame.SCREEN_WIDTH / 2;
                Assert.NotEqual(Color.CornflowerBlue, screen[centre]);
                Assert.NotEqual(Color.Black, screen[centre]);
                // The pixel 400 columns left of centre must not be black.
                Assert.NotEqual(Color.Black, screen[centre - 400]); // lit ground

                MyGame.BloomUseFlag = true;
                Frames(1);
                foreach (RenderTarget2D bloom in MyGame.BloomTargets)
                    Assert.Contains(Read<Color>(bloom), c => c.B > 0);
                game.GraphicsDevice.GetBackBufferData(screen);
                // With bloom, the same clear-colour pixel is expected to reach full blue: (100,
                // 149, 255) against CornflowerBlue's (100, 149, 237).
                Assert.Equal(new Color(100, 149, 255), screen[20 * MyGame.SCREEN_WIDTH + 900]);

                MyGame.BloomUseFlag = false;
                game.Components.Add(new FadeOut(game));
                Frames(1);
                game.GraphicsDevice.GetBackBufferData(screen);
                // A fade of 0 turns both the background pixel and the centre black.
                Assert.Equal(Color.Black, screen[20 * MyGame.SCREEN_WIDTH + 900]);
                Assert.Equal(Color.Black, screen[centre]);
            });
        }

        [Fact]
        public void ParticlePoolIsCappedAndDropsFinishedNearParticles()
        {
            GameHarness.Run(game =>
            {
                // The stage is entered without waiting out the start picture, since only the
                // particle pool is tested.
                EnterStage(false);
                // 10001 explosions are added, and ParticleMax must stop at 10000.
                for (int i = 0; i <= 10000; i++)
                    ParticleManage.AddExplosion(Vector3.One);
                Assert.Equal(10000, ParticleManage.ParticleMax);

                ParticleManage.DeleteAll();
                // The explosions are at x = 0 and x = 30 and the smoke at x = 1. The test expects
                // only those near the hero to be updated.
                ParticleManage.AddExplosion(new Vector3(0, 1, 0));
                ParticleManage.AddExplosion(new Vector3(30, 1, 0));
                ParticleManage.AddSmoke(new Vector3(1, 1, 0));
                for (int i = 0; i < 15; i++)
                    ParticleManage.Update(new GameTime());
                // the spark near the hero ends after its 15 steps; the far one is not updated
                Assert.Equal(new[] { K.FIRE, K.SMOKE }, Live().Select(p => p.kind).OrderBy(k => k).ToArray());
                // The fire left is the far one, unmoved at x = 30.
                Assert.Equal(30f, Live().Single(p => p.kind == K.FIRE).pos.X);
            });
        }
    }
}
