/*
 * The library parts: LinkedListPool, FastMath.NormalizeRotation, and (with a game for its device)
 * WritableVertexBuffer and DebugManager.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Gauntlet.Tests
{
    /// <summary>
    /// Pool and math tests that need no graphics device.
    /// </summary>
    public class LibraryTests
    {
        /// <summary>
        /// Item is an empty reference type, so Same and NotSame can tell pooled items apart.
        /// </summary>
        class Item { }

        [Fact]
        public void PoolHandsOutItsItemsThenNullUnlessItGrows()
        {
            // The pool starts with two items. While it cannot grow, a third Allocate returns null.
            var pool = new LinkedListPool<Item>(2);
            var a = pool.Allocate();
            Assert.NotSame(a.Value, pool.Allocate().Value);
            Assert.Null(pool.Allocate());

            pool.CanGrow = true;
            // Growth is allowed, but with no GrowSize given yet this Allocate is expected to
            // throw.
            Assert.Throws<InvalidOperationException>(() => pool.Allocate());
            pool.GrowSize = 2;
            Assert.NotNull(pool.Allocate());
            // Of the two nodes grown, one is still free after growth is switched off and is handed
            // out. Only then does the pool run dry.
            pool.CanGrow = false;
            Assert.NotNull(pool.Allocate());
            Assert.Null(pool.Allocate());

            pool.Deallocate(a);
            // A node given back is the one handed out next, as the same node object.
            Assert.Same(a, pool.Allocate());
        }

        [Fact]
        public void PoolTakesAValueBackOnceAndHandsOutInOrder()
        {
            Item a = new Item(), b = new Item();
            // The pool is seeded with a, so handing a back again must not add a second copy.
            var pool = new LinkedListPool<Item>(new[] { a });
            pool.Deallocate(a);
            pool.Deallocate(b);
            // The second Deallocate of b is ignored, so after a and b the pool is empty.
            pool.Deallocate(b);
            Assert.Same(a, pool.Allocate().Value);
            Assert.Same(b, pool.Allocate().Value);
            Assert.Null(pool.Allocate());
        }

        [Fact]
        public void NormalizeRotationWrapsIntoZeroToTwoPi()
        {
            // The range is expected to include 2π itself. Precision drops to 4 places at 7π and
            // -5π, where float error grows.
            float pi = MathHelper.Pi, twoPi = MathHelper.TwoPi;
            Assert.Equal(0f, FastMath.NormalizeRotation(0f));
            Assert.Equal(twoPi, FastMath.NormalizeRotation(twoPi));
            Assert.Equal(0f, FastMath.NormalizeRotation(-twoPi), 5);
            Assert.Equal(twoPi - 0.5f, FastMath.NormalizeRotation(-0.5f), 5);
            Assert.Equal(0.5f, FastMath.NormalizeRotation(twoPi + 0.5f), 5);
            Assert.Equal(pi, FastMath.NormalizeRotation(7 * pi), 4);
            Assert.Equal(pi, FastMath.NormalizeRotation(-5 * pi), 4);
        }
    }
}

namespace Gauntlet.Tests.Game
{
    /// <summary>
    /// These tests need a GraphicsDevice, so they are in the Game namespace, whose tests run each
    /// in a process of their own.
    /// </summary>
    public class LibraryGameTests
    {
        static VertexPositionColor V(float x)
        {
            return new VertexPositionColor(new Vector3(x, 0, 0), Color.White);
        }

        /// <summary>
        /// Reads the whole buffer back and keeps only each vertex's x.
        /// </summary>
        static float[] Xs(VertexBuffer vb)
        {
            var data = new VertexPositionColor[vb.VertexCount];
            vb.GetData(data);
            return data.Select(v => v.Position.X).ToArray();
        }

        [Fact]
        public void VertexBufferWritesOnAndWrapsToStartWhenFull()
        {
            GameHarness.Run(game =>
            {
                // The buffer holds 4 vertices.
                var wvb = new WritableVertexBuffer<VertexPositionColor>(game.GraphicsDevice, 4);
                // WriteData returns the offset it wrote at, here 0.
                Assert.Equal(0, wvb.WriteData(new[] { V(1), V(2), V(3) }));
                // From the array, starting at index 1, one vertex (x = 4) goes to the next free
                // slot, 3, and 3 is returned.
                Assert.Equal(3, wvb.SetData(new[] { V(8), V(4), V(9) }, 1, 1));
                Assert.Equal(new[] { 1f, 2, 3, 4 }, Xs(wvb.VertexBuffer));
                // The buffer is full, so two more vertices wrap to offset 0 and overwrite 1 and 2.
                Assert.Equal(0, wvb.WriteData(new[] { V(5), V(6) }));
                Assert.Equal(new[] { 5f, 6 }, Xs(wvb.VertexBuffer).Take(2));
                // Writing goes on after the wrapped data, at 2.
                Assert.Equal(2, wvb.WriteData(new[] { V(7) }));
            });
        }

        [Fact]
        public void DebugManagerServesFontWhiteTextureAndSpriteBatch()
        {
            GameHarness.Run(game =>
            {
                var debug = new DebugManager(game);
                game.Components.Add(debug);
                // Adding the component must register it as the DebugManager service.
                Assert.Same(debug, game.Services.GetService(typeof(DebugManager)));
                var target = new RenderTarget2D(game.GraphicsDevice, 64, 32);
                game.GraphicsDevice.SetRenderTarget(target);
                game.GraphicsDevice.Clear(Color.Black);
                debug.SpriteBatch.Begin();
                debug.SpriteBatch.Draw(debug.WhiteTexture, new Rectangle(0, 0, 8, 8), Color.White);
                debug.SpriteBatch.DrawString(debug.DebugFont, "W", new Vector2(16, 0), Color.White);
                debug.SpriteBatch.End();
                game.GraphicsDevice.SetRenderTarget(null);
                var pixels = new Color[64 * 32];
                target.GetData(pixels);
                // The white square covers pixel 0.
                Assert.Equal(Color.White, pixels[0]);
                // i % 64 is the column, so some lit pixel from column 16 on shows the font drew
                // the "W".
                Assert.Contains(pixels.Where((c, i) => i % 64 >= 16), c => c != Color.Black);
            });
        }
    }
}
