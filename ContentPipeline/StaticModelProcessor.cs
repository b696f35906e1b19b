// Model processor giving every mesh part the game's shared effect (effect/Common) and a blank texture.
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;

namespace Gauntlet.ContentPipeline
{
    [ContentProcessor(DisplayName = "Static Model - Gauntlet")]
    public class StaticModelProcessor : ModelProcessor
    {
        protected override MaterialContent ConvertMaterial(MaterialContent material, ContentProcessorContext context)
        {
            // models live in fbx/, beside the blank texture and next to effect/
            EffectMaterialContent result = new EffectMaterialContent();
            result.CompiledEffect = context.BuildAsset<EffectContent, CompiledEffectContent>(
                new ExternalReference<EffectContent>("../effect/Common.glfx", context.SourceIdentity),
                "GlslEffectProcessor", null, "GlslEffectImporter", "effect/Common");
            result.Textures["Texture"] = context.BuildAsset<TextureContent, TextureContent>(
                new ExternalReference<TextureContent>("blank.png", context.SourceIdentity),
                "TextureProcessor", null, "TextureImporter", "fbx/blank");
            // a flat normal map: the lit techniques read NormalMap, which nothing else sets for static models
            result.Textures["NormalMap"] = context.BuildAsset<TextureContent, TextureContent>(
                new ExternalReference<TextureContent>("../texture/nonormal.png", context.SourceIdentity),
                "TextureProcessor", null, "TextureImporter", "fbx/nonormal");
            return result;
        }
    }
}
