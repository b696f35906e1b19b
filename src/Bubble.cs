/*
 * Plays a skinned animation once as a camera-facing billboard and then flags itself for removal.
 * The constructor pulls SkinningData from the model tag, starts the clip named "Take 001" and
 * jumps to the single Anm range. Update advances the player each frame and sets delete_flag as
 * soon as IsEnd reports the range finished, leaving the actual removal to whoever checks that
 * flag. Draw feeds the current bone rotations and translations to the constant skinned technique,
 * while the shadow and depth passes draw nothing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Gauntlet
{
    class Bubble : Figure
    {
        /// <summary>
        /// Each member is cast to int and used as an index into Anm, so its value must match an
        /// entry position in that table.
        /// </summary>
        protected enum Bubble_ANM
        {
            NORMAL
        }
        public enum Bubble_STATE
        {
            NORMAL,
        }
        public Bubble_STATE state;

        protected SkinnedModel.ANMTBL[] Anm = new SkinnedModel.ANMTBL[] {
        new SkinnedModel.ANMTBL( 1,49, 1 ),

        };
        public Bubble(Vector3 pos) : base("fbx\\Bubble", pos, 0)
        {
            SkinnedModel.SkinningData skinningData = model.Tag as SkinnedModel.SkinningData;
            // The model must carry SkinningData from the content pipeline; without it there are no
            // bones to animate, so construction fails at once.
            if (skinningData == null)
            {
                throw new InvalidOperationException
                    ("This model does not contain a SkinningData tag.");
            }
            animationPlayer = new SkinnedModel.AnimationPlayer(skinningData, true);
            SkinnedModel.AnimationClip clip = skinningData.AnimationClips["Take 001"];
            animationPlayer.StartClip(clip);
            animationPlayer.FirstJump(Anm[(int)Bubble_ANM.NORMAL]);
        }
        public override void Update(GameTime gameTime)
        {
            animationPlayer.Update(gameTime.ElapsedGameTime, true);
            if (animationPlayer.IsEnd())
            {
                delete_flag = true;
            }
        }
        public override void Draw()
        {
            Quaternion[] skinRotations = animationPlayer.GetSkinRotations();
            Vector3[] skinTraslations = animationPlayer.GetSkinTraslations();
            for (int i = 0; i < 1; i++)
            {
                Matrix world;
                // Scales the mesh to a quarter and orients it toward the camera at pos, so it
                // faces the viewer whatever rot holds.
                world =
                 Matrix.CreateScale(0.25f) *
                     Matrix.CreateBillboard(new Vector3(pos.X, pos.Y, pos.Z),
                                                    MyGame.cameraPos,
                                                      Vector3.Up,
                                                      MyGame.cameraFoward);

                Matrix workView;
                workView = MyGame.view;


                foreach (ModelMesh mesh in model.Meshes)
                {
                    foreach (Effect effect in mesh.Effects)
                    {
                        effect.CurrentTechnique = effect.Techniques["SkinnedConstTechnique"];
                        effect.Parameters["BoneRotations"].SetValue(skinRotations);
                        effect.Parameters["BoneTranslations"].SetValue(skinTraslations);
                        effect.Parameters["World"].SetValue(world);
                        effect.Parameters["View"].SetValue(workView);
                        effect.Parameters["Projection"].SetValue(MyGame.projection);
                    }
                    mesh.Draw();
                }
            }
        }

        public override void DrawShadow(int mode)
        {
        }
        public override void DrawDepth()
        {

        }
    }
}
