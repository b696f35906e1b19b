/*
 * Plays one skinned animation clip from the figure's model and draws it, both in the lit main pass
 * and in shadow depth passes. The constructor builds an AnimationPlayer from the model's
 * SkinningData tag and starts the clip. Update advances that player by frame time. Draw and
 * DrawShadow read its current bone rotations and translations, so Update should run first for them
 * to show the current pose. Both drawing methods skip the figure when it is more than 25 units
 * from the hero.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SkinnedModel;

namespace Gauntlet
{
    class AnmFigure:Figure
    {
        /// <summary>
        /// Single animation table entry, passed to FirstJump in the constructor.
        /// </summary>
        SkinnedModel.ANMTBL[] Anm = new SkinnedModel.ANMTBL[1]
        {
            new SkinnedModel.ANMTBL(1.0f,180.0f,1.0f),
        };
        public AnmFigure(Vector3 pos,string model_name)
            : base(model_name, pos, 0)
        {
            // The as-cast gives null when the tag is not SkinningData, so a model without skinning
            // data fails here at construction instead of later at draw time.
            SkinnedModel.SkinningData skinningData = model.Tag as SkinnedModel.SkinningData;
            if (skinningData == null)
                throw new System.InvalidOperationException(
                    "This model does not contain a SkinningData tag.");
            animationPlayer = new SkinnedModel.AnimationPlayer(skinningData, true);
            SkinnedModel.AnimationClip clip = skinningData.AnimationClips["Take 001"];
            animationPlayer.StartClip(clip);
            // FirstJump runs only after StartClip has set the clip, and it uses the sole Anm
            // entry.
            animationPlayer.FirstJump(Anm[0]);
            type = FIGURE_TYPE.ANM_FIGURE;
        }
        public override void Update(GameTime gameTime)
        {
            // Advancing by elapsed game time makes the animation follow real frame time rather
            // than frame count.
            animationPlayer.Update(gameTime.ElapsedGameTime, true);
        }
        public override void Draw()
        {
            // Distance cull against the hero: with the figure at (30,0,0) and the hero at the
            // origin, the length is 30, which is over 25, so nothing is drawn.
            Vector3 vec = this.pos - MainGame.Hero.pos;
            if (vec.Length() > 25.0f)
                return;
            Quaternion[] bone_rotations =
                animationPlayer.GetSkinRotations();
            Vector3[] bone_translations =
                animationPlayer.GetSkinTraslations();
            // This loop body runs exactly once.
            for (int i = 0; i < 1; i++)
            {
                // A scale of 1 makes this a pure translation to pos, so the figure is never
                // rotated.
                Matrix world = Matrix.CreateScale(1.0f) * Matrix.CreateTranslation(pos);

                Matrix view = MyGame.view;

                foreach (ModelMesh mesh in model.Meshes)
                {
                    foreach (Effect effect in mesh.Effects)
                    {
                        Vector3 center = MainGame.Hero.pos;
                        // The technique is reset on every draw because DrawShadow switches these
                        // same effects to the depth technique.
                        effect.CurrentTechnique = effect.Techniques["SkinnedModelTechnique"];
                        effect.Parameters["Interest"].SetValue(center);
                        effect.Parameters["BoneRotations"].SetValue(bone_rotations);
                        effect.Parameters["BoneTranslations"].SetValue(bone_translations);
                        effect.Parameters["World"].SetValue(world);
                        effect.Parameters["View"].SetValue(view);
                        effect.Parameters["Projection"].SetValue(MyGame.projection);
                        effect.Parameters["LightPosition"].SetValue(MyGame.lightPosition);
                        effect.Parameters["NormalMap"].SetValue(MyGame.nonormal_tex);
                        effect.Parameters["IBLMap"].SetValue(MyGame.ibl_tex);
                        effect.Parameters["SpecMap"].SetValue(MyGame.white_tex);
                        //シャドウマップ
                        effect.Parameters["ShadowMap1"].SetValue(MyGame.ShadowTargets[0]);
                        effect.Parameters["ShadowMap2"].SetValue(MyGame.ShadowTargets[1]);
                        effect.Parameters["ShadowMap3"].SetValue(MyGame.ShadowTargets[2]);
                        effect.Parameters["ShadowView"].SetValue(MyGame.ShadowView);
                        effect.Parameters["ShadowProjection1"].SetValue(MyGame.ShadowProjections[0]);
                        effect.Parameters["ShadowProjection2"].SetValue(MyGame.ShadowProjections[1]);
                        effect.Parameters["ShadowProjection3"].SetValue(MyGame.ShadowProjections[2]);
                    }

                    mesh.Draw();
                }
            }
        }
        public override void DrawShadow(int mode)
        {
            Vector3 vec = this.pos - MainGame.Hero.pos;
            if (vec.Length() > 25.0f)
                return;
            Quaternion[] bone_rotations =
                animationPlayer.GetSkinRotations();
            Vector3[] bone_translations =
                animationPlayer.GetSkinTraslations();
            Matrix world = Matrix.CreateScale(1.0f) * Matrix.CreateTranslation(pos);

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    // The depth technique only needs skinning and transforms, so no lighting or
                    // texture parameters are set here.
                    effect.CurrentTechnique = effect.Techniques["SkinnedModelDepthTechnique"];
                    effect.Parameters["BoneRotations"].SetValue(bone_rotations);
                    effect.Parameters["BoneTranslations"].SetValue(bone_translations);
                    effect.Parameters["World"].SetValue(world);
                    effect.Parameters["View"].SetValue(MyGame.ShadowView);
                    // mode indexes ShadowProjections directly, so it must be a valid index into
                    // that array.
                    effect.Parameters["Projection"].SetValue(MyGame.ShadowProjections[mode]);
                }
                mesh.Draw();
            }
        }
    }
}
