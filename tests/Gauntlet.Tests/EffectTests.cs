// EffectTests: effect\Common holds every technique and parameter the game names, each taking the type its callers set.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Gauntlet.Tests.Game
{
    /// <summary>
    /// The techniques are checked by name, and each parameter is set with the value type the game
    /// uses for it.
    /// </summary>
    public class EffectTests
    {
        /// <summary>
        /// This is public and static, so other tests can check any effect the same way.
        /// </summary>
        public static void AssertComplete(Effect effect)
        {
            // A clone, so the game's own effect keeps its values.
            Effect e = effect.Clone();
            // A missing technique is null, and the assertion message names it.
            foreach (string name in ("SkinnedModelTechnique SkinnedModelDepthTechnique SkinnedConstTechnique NormalMappingWithRim " +
                "ShadowMappingAlpha Particle ParticleAdd ParticleHalfAlphaNotClip GetBrightMap Gaus ToneMap ToneMapWithBloom").Split(' '))
                Assert.True(e.Techniques[name] != null, name);
            // A name that is absent gives a null parameter, so setting it fails the test.
            foreach (string name in "World View Projection ShadowView ShadowProjection1 ShadowProjection2 ShadowProjection3".Split(' '))
                e.Parameters[name].SetValue(Matrix.Identity);
            foreach (string name in "LightPosition Interest CameraPosition".Split(' '))
                e.Parameters[name].SetValue(Vector3.One);
            foreach (string name in "LightColor AmbientLightColor".Split(' '))
                e.Parameters[name].SetValue(Vector4.One);
            foreach (string name in "Shininess SpecularPower RimPower ScreenFade".Split(' '))
                e.Parameters[name].SetValue(1f);
            foreach (string name in "U_Offset GausWidth GausHeight".Split(' '))
                e.Parameters[name].SetValue(1);
            foreach (string name in "Texture NormalMap SpecMap IBLMap ShadowMap1 ShadowMap2 ShadowMap3 OffTexture1 OffTexture2 OffTexture3".Split(' '))
                e.Parameters[name].SetValue((Texture2D)null);
            // Bone rotations go in as Vector4 arrays, the same form EffectParameterExtensions
            // makes from quaternions.
            e.Parameters["BoneRotations"].SetValue(new Vector4[64]);
            e.Parameters["BoneTranslations"].SetValue(new Vector3[64]);
        }

        [Fact]
        public void CommonEffectHoldsWhatTheGameNames()
        {
            // Run has already drawn one frame, so CommonEffect is loaded by the time the body
            // runs.
            GameHarness.Run(game => AssertComplete(MyGame.CommonEffect));
        }
    }
}
