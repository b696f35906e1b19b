// AnimationPlayer: frame ranges (loop, stop, jump) and the bone poses it computes.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SkinnedModel;
using Xunit;

namespace Gauntlet.Tests
{
    /// <summary>
    /// The clip is built so that keyframe f moves the root to (f, 0, 0), so the root's world X
    /// reads back as the frame being shown.
    /// </summary>
    public class AnimationPlayerTests
    {
        /// <summary>
        /// This is the child's bind translation, and its negation is the inverse bind, so the
        /// child's skin pose should equal a shift by minus this, followed by its world pose.
        /// </summary>
        static readonly Vector3 BindOffset = new Vector3(1, 0, 0);

        // Two bones; at frame f the root is turned 0.1f about Z and moved to (f, 0, 0), the child is turned about Y.
        static AnimationPlayer Player()
        {
            var clip = new AnimationClip { Duration = TimeSpan.FromSeconds(1), Keyframes = new List<Keyframe>() };
            // Keyframes come every 1/30 s over one second: 31 per bone, frames 0 to 30 inclusive.
            for (int f = 0; f <= 30; f++)
            {
                TimeSpan time = TimeSpan.FromSeconds(f / 30.0);
                clip.Keyframes.Add(new Keyframe { Bone = 0, Time = time, Transform = new QuatTransform(Quaternion.CreateFromAxisAngle(Vector3.UnitZ, 0.1f * f), new Vector3(f, 0, 0)) });
                clip.Keyframes.Add(new Keyframe { Bone = 1, Time = time, Transform = new QuatTransform(Quaternion.CreateFromAxisAngle(Vector3.UnitY, 0.5f), new Vector3(0, 1, 0)) });
            }
            var data = new SkinningData
            {
                AnimationClips = new Dictionary<string, AnimationClip> { { "Take 001", clip } },
                BindPose = new[] { new QuatTransform(Quaternion.Identity, Vector3.Zero), new QuatTransform(Quaternion.Identity, BindOffset) },
                InverseBindPose = new[] { new QuatTransform(Quaternion.Identity, Vector3.Zero), new QuatTransform(Quaternion.Identity, -BindOffset) },
                SkeletonHierarchy = new[] { -1, 0 },
            };
            var player = new AnimationPlayer(data, true);
            player.StartClip(clip);
            return player;
        }

        /// <summary>
        /// The root has no parent, so its world translation is its keyframe's (f, 0, 0).
        /// </summary>
        static float Frame(AnimationPlayer player) => player.GetWorldTransforms()[0].Translation.X;

        /// <summary>
        /// Frames are turned into seconds at 30 per second, e.g. 5.5 frames is about 0.183 s.
        /// </summary>
        static void Advance(AnimationPlayer player, double frames) => player.Update(TimeSpan.FromSeconds(frames / 30), true);

        [Fact]
        public void LoopingRangeWrapsToItsLoopFrame()
        {
            var player = Player();
            player.FirstJump(new ANMTBL(2, 8, 4));
            // Starting at frame 2, 5.5 frames reach 7.5, which is expected to read as frame 7.
            Advance(player, 5.5);
            Assert.Equal(7, Frame(player));
            // Two more frames reach 9.5, past the end at 8. The player is expected to go on from 4
            // to 5.5, reading as 5, and not to end.
            Advance(player, 2);
            Assert.Equal(5, Frame(player));
            Assert.False(player.IsEnd());
        }

        [Fact]
        public void RangeWithoutLoopStopsOnItsEnd()
        {
            var player = Player();
            player.FirstJump(new ANMTBL(2, 6, -1));
            // 2 + 3.5 = 5.5 is still inside the range.
            Advance(player, 3.5);
            Assert.False(player.IsEnd());
            // 5.5 + 3.5 = 9 passes the end at 6, so the player ends and holds frame 6.
            Advance(player, 3.5);
            Assert.True(player.IsEnd());
            Assert.Equal(6, Frame(player));
        }

        [Fact]
        public void JumpRestartsFromTheFirstFrameOfTheNewRange()
        {
            var player = Player();
            player.FirstJump(new ANMTBL(10, 12, -1));
            // 10 + 5 = 15 passes 12, so the range has ended before the jump.
            Advance(player, 5);
            Assert.True(player.IsEnd());
            // Jump is expected to clear the ended state and show frame 3 at once. 1.5 frames
            // later, 4.5 reads as 4.
            player.Jump(new ANMTBL(3, 20, 3));
            Assert.False(player.IsEnd());
            Assert.Equal(3, Frame(player));
            Advance(player, 1.5);
            Assert.Equal(4, Frame(player));
        }

        [Fact]
        public void WorldPoseIsOwnThenParentsAndSkinPoseStartsFromInverseBind()
        {
            var player = Player();
            player.FirstJump(new ANMTBL(5, 20, 5));
            // At frame 5 the root's rotation is 0.1 × 5 = 0.5 about Z. XNA matrices multiply row
            // vectors, so the child's local pose comes first and then the root's.
            Matrix root = Matrix.CreateRotationZ(0.5f) * Matrix.CreateTranslation(5, 0, 0);
            Matrix world = Matrix.CreateRotationY(0.5f) * Matrix.CreateTranslation(0, 1, 0) * root;
            Vector3 p = new Vector3(0.3f, -0.2f, 0.7f);
            QuatTransform w = player.GetWorldTransforms()[1];
            // The quaternion-plus-translation world pose must move a sample point to the same
            // place as the matrix, within 1e-4.
            Assert.True(Vector3.Distance(Vector3.Transform(p, world), Vector3.Transform(p, w.Rotation) + w.Translation) < 1e-4f);
            // Skin rotation and translation for bone 1 must equal the inverse bind shift followed
            // by the world pose.
            Vector3 skinned = Vector3.Transform(p, player.GetSkinRotations()[1]) + player.GetSkinTraslations()[1];
            Assert.True(Vector3.Distance(Vector3.Transform(p, Matrix.CreateTranslation(-BindOffset) * world), skinned) < 1e-4f);
        }
    }
}
