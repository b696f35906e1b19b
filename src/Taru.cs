/*
 * Implements a breakable barrel that stands on the terrain and is drawn as a static normal-mapped
 * model while intact, then switches to a separate skinned model with a one-shot break animation
 * once hit. The constructor loads both models, readies the animation player and registers the
 * barrel in MainGame.EnemyList. GetDamage sets the state to BROKEN and gives the barrel a small
 * drift velocity; Update then moves it and advances the clip until it ends, at which point the
 * barrel leaves the list and sets delete_flag. Draw and DrawShadow branch on the same state, and
 * every per-frame method does nothing while the hero is more than 20 units away.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

//---
using Microsoft.Xna.Framework.Graphics;//モデルがこめこめ
using Microsoft.Xna.Framework.Content;//
using Microsoft.Xna.Framework.Media;//
using Microsoft.Xna.Framework.Audio;//

//---
using System.IO.Compression;
//====

using SkinnedModel;

namespace Gauntlet
{
    class Taru : Figure
    {
        // ステータスの制御を容易にするためにステータスをEnumで制御
        public enum TARU_STATE
        {
            NORMAL,         //　通常(Normal)

            BROKEN,            //　壊れている(Broken)

        };
        /// <summary>
        /// Goes from NORMAL to BROKEN only, in GetDamage, and never goes back; every per-frame
        /// method switches on it.
        /// </summary>
        public TARU_STATE state;  //　敵の状態

        enum TARU_ANM : int
        {
            BROKEN,    //  倒された
        };

		/// <summary>
		/// Skinned model of the broken barrel, used only in the BROKEN state; the intact model
		/// comes from the base class as model.
		/// </summary>
		Model anm_model;
        /// <summary>
        /// A single entry, indexed by TARU_ANM.BROKEN and handed to FirstJump in the constructor.
        /// </summary>
        SkinnedModel.ANMTBL[] Anm = new SkinnedModel.ANMTBL[]
			{
				new SkinnedModel.ANMTBL(1.0f, 16.0f, -1.0f),
			};

        // コンストラクタ
        public Taru(Vector3 pos)
            : base("fbx\\taru_nm", pos, 0)
        {
            // Lighting values that Draw never sets are written once here into the intact model's
            // effects; Draw sets only the matrices, positions and shadow maps each frame.
            foreach (var mesh in this.model.Meshes)
            {
                foreach (var effect in mesh.Effects)
                {
                    effect.Parameters["LightColor"].SetValue(MyGame.lightColor);
                    effect.Parameters["AmbientLightColor"].
                        SetValue(MyGame.ambientLightColor);
                    effect.Parameters["Shininess"].SetValue(MyGame.shininess);
                    effect.Parameters["SpecularPower"].
                        SetValue(MyGame.specularPower);
                    effect.Parameters["RimPower"].SetValue(0.5f); 
                }
            }

            // ポリゴンのモデル
            anm_model = Program.game.Content.Load<Model>(
				"fbx\\tarubroken");

            // The broken model must carry SkinningData in its Tag, because the animation player
            // and the bone arrays in Draw depend on it; without it the barrel fails when it is
            // built rather than later when drawn.
            SkinnedModel.SkinningData extra = anm_model.Tag as SkinnedModel.SkinningData;
            if (extra == null)
                throw new InvalidOperationException("This model does not contain a SkinningData tag.");

            // アニメ再生準備
            animationPlayer = new SkinnedModel.AnimationPlayer(extra, true);

            SkinnedModel.AnimationClip clip = extra.AnimationClips["Take 001"];
            animationPlayer.StartClip(clip);
            // The clip is started now but Update advances it only in BROKEN, so it stays at the
            // position FirstJump sets until the barrel is hit.
            animationPlayer.FirstJump(Anm[(int)TARU_ANM.BROKEN]);

            //　ハイトマップから値ゲット
            Vector3 normal;
            // The Y coordinate is replaced by the terrain height at pos; the returned normal is
            // not used.
            this.pos.Y = MapManage.HeightCheck(pos, out normal);

            type = FIGURE_TYPE.TARU;
            // Being in EnemyList is what lets the barrel be hit; Update removes it again once the
            // break animation has finished.
            MainGame.EnemyList.Add(this);

            state = TARU_STATE.NORMAL;

        }


        // Update
        public override void Update(GameTime gameTime)
        {
            //---
            if ((this.pos - MainGame.Hero.pos).Length() > 20)
            {
                // Beyond 20 units the barrel is frozen: a broken barrel stops drifting and
                // animating, and delete_flag is not set, until the hero comes back within range.
                return;
            }

            switch(state)
            {
                // An intact barrel has nothing to update; it waits for GetDamage.
                case TARU_STATE.NORMAL:
                    break;

                case TARU_STATE.BROKEN:
                    // 位置
                    this.pos += this.vpos;

                    // アニメーション時間進める
                    animationPlayer.Update(gameTime.ElapsedGameTime, true);
                    // When the clip ends the barrel leaves EnemyList, so no further hits reach it,
                    // and delete_flag marks it for removal.
                    if (animationPlayer.IsEnd())
                    {
                        // 削除
                        MainGame.EnemyList.Remove(this);
                        this.delete_flag = true;
                    }
                    break;
            }
        }


        public override void Draw()
        {
            //---
            if ((this.pos - MainGame.Hero.pos).Length() > 20)
            {
                // Uses the same 20-unit cull as Update, so a far barrel is neither drawn nor
                // animated.
                return;
            }

            switch (this.state)
            {
                case TARU_STATE.NORMAL:
                    // The intact barrel uses the static model with the rim-lit normal-mapping
                    // technique; its world matrix is a plain translation to pos, with no rotation.
                    foreach (var mesh in this.model.Meshes)
                    {
                        foreach (var effect in mesh.Effects)
                        {
                            String tech1 = "NormalMappingWithRim";

                            // 行列
                            Matrix wmtx = Matrix.CreateScale(1.0f)
                                * Matrix.CreateTranslation(this.pos);

                            Vector3 tmp = MainGame.Hero.pos;

                            // エフェクト
                            effect.CurrentTechnique = effect.Techniques[tech1];
                            effect.Parameters["U_Offset"].SetValue(0);
                            effect.Parameters["Interest"].SetValue(tmp);
                            effect.Parameters["World"].SetValue(wmtx);
                            effect.Parameters["View"].SetValue(MyGame.view);
                            effect.Parameters["Projection"].SetValue(
                                MyGame.projection);
                            effect.Parameters["LightPosition"].SetValue(
                                MyGame.lightPosition);
                            effect.Parameters["CameraPosition"].SetValue(
                                MyGame.cameraPos);
                            effect.Parameters["ShadowMap1"].SetValue(
                                MyGame.ShadowTargets[0]);
                            effect.Parameters["ShadowMap2"].SetValue(
                                MyGame.ShadowTargets[1]);
                            effect.Parameters["ShadowMap3"].SetValue(
                                MyGame.ShadowTargets[2]);
                            effect.Parameters["ShadowView"].SetValue(
                                MyGame.ShadowView);
                            effect.Parameters["ShadowProjection1"].SetValue(
                                MyGame.ShadowProjections[0]);
                            effect.Parameters["ShadowProjection2"].SetValue(
                                MyGame.ShadowProjections[1]);
                            effect.Parameters["ShadowProjection3"].SetValue(
                                MyGame.ShadowProjections[2]);

                        }

                        // 描画
                        mesh.Draw();
                    }
                    break;

                case TARU_STATE.BROKEN:


                    // Makes the broken barrel blink in two-frame steps: VBlankCnt 0 and 1 give 0/2
                    // % 2 = 0 and are skipped, 2 and 3 give 1 and are drawn, and 4 and 5 are
                    // skipped again.
                    if (MyGame.VBlankCnt / 2 % 2 == 0)
                    {
                        break;
                    }
                    // The bone poses are read once, before the mesh loop, so every mesh of the
                    // broken model is drawn with the same animation frame.
                    Quaternion[] rotations = animationPlayer.GetSkinRotations();
                    Vector3[] translations = animationPlayer.GetSkinTraslations();

                    for (int i = 0; i < 1; i++)
                    {
                        // Scale 1, then a yaw of rot.Y plus 270 degrees, then a move to pos;
                        // unlike the intact model, the broken model is rotated.
                        Matrix wmtx = Matrix.CreateScale(1.0f)
                            * Matrix.CreateRotationY(this.rot.Y
                            + MathHelper.ToRadians(270.0F))
                            * Matrix.CreateTranslation(
                                new Vector3(this.pos.X, this.pos.Y, this.pos.Z));
                        Matrix view = MyGame.view;

                        // スキンを描く
                        foreach (ModelMesh mesh in anm_model.Meshes)
                        {
                            foreach (Effect effect in mesh.Effects)
                            {
                                Vector3 tmp = MainGame.Hero.pos;
                                effect.CurrentTechnique = effect.Techniques[
                                    "SkinnedModelTechnique"];
                                effect.Parameters["Interest"].SetValue(tmp);
                                effect.Parameters["BoneRotations"].SetValue(rotations);
                                effect.Parameters["BoneTranslations"].SetValue(translations);
                                effect.Parameters["World"].SetValue(wmtx);
                                effect.Parameters["View"].SetValue(view);
                                effect.Parameters["Projection"].SetValue(
                                    MyGame.projection);
                                effect.Parameters["LightPosition"].SetValue(
                                    MyGame.lightPosition);

                                // The skinned pieces get the shared MyGame.nonormal_tex and
                                // MyGame.white_tex as their normal and specular maps instead of
                                // textures of their own.
                                effect.Parameters["NormalMap"].SetValue(
                                    MyGame.nonormal_tex);
                                effect.Parameters["SpecMap"].SetValue(
                                    MyGame.white_tex);

                                effect.Parameters["CameraPosition"].SetValue(
                                    MyGame.cameraPos);

                                effect.Parameters["ShadowMap1"].SetValue(
                                    MyGame.ShadowTargets[0]);
                                effect.Parameters["ShadowMap2"].SetValue(
                                    MyGame.ShadowTargets[1]);
                                effect.Parameters["ShadowMap3"].SetValue(
                                    MyGame.ShadowTargets[2]);
                                effect.Parameters["ShadowView"].SetValue(
                                    MyGame.ShadowView);
                                effect.Parameters["ShadowProjection1"].SetValue(
                                    MyGame.ShadowProjections[0]);
                                effect.Parameters["ShadowProjection2"].SetValue(
                                    MyGame.ShadowProjections[1]);
                                effect.Parameters["ShadowProjection3"].SetValue(
                                    MyGame.ShadowProjections[2]);
                            }
                            mesh.Draw();
                        }
                    }
                    break;
            }
        }


        public override void DrawShadow(int mode)
        {
            //---
            if ((this.pos - MainGame.Hero.pos).Length() > 20)
            {
                // The same 20-unit cull, so a barrel that is not drawn also casts no shadow.
                return;
            }

            switch (this.state)
            {
                case TARU_STATE.NORMAL:
                    // 影
                    foreach (var mesh in this.model.Meshes)
                    {
                        foreach (var effect in mesh.Effects)
                        {

                            Matrix wmtx = Matrix.CreateTranslation(this.pos);

                            // mode picks which of the three ShadowProjections entries is used, so
                            // the caller must pass 0, 1 or 2; any other value is outside the
                            // array.
                            effect.CurrentTechnique = effect.Techniques["ShadowMappingAlpha"];

                            effect.Parameters["World"].SetValue(wmtx);
                            effect.Parameters["View"].SetValue(MyGame.ShadowView);
                            effect.Parameters["Projection"].SetValue(MyGame.ShadowProjections[mode]);
                            effect.Parameters["LightPosition"].SetValue(MyGame.lightPosition);
                        }
                        // 描画
                        mesh.Draw();
                    }

                    break;

                case TARU_STATE.BROKEN:
                    Quaternion[] rotations = animationPlayer.GetSkinRotations();
                    Vector3[] translations = animationPlayer.GetSkinTraslations();

                    // This matrix also applies the up_dir rotation, which the matrix used in Draw
                    // for the broken barrel does not.
                    Matrix wmtx2 = Matrix.CreateScale(1.0f)
                        * Matrix.CreateRotationY(this.rot.Y
                        + MathHelper.ToRadians(270.0F))
                        * Matrix.CreateFromQuaternion(this.up_dir)
                        * Matrix.CreateTranslation(
                            new Vector3(this.pos.X, this.pos.Y, this.pos.Z));

                    // スキンを描く
                    foreach (ModelMesh mesh in anm_model.Meshes)
                    {
                        foreach (Effect effect in mesh.Effects)
                        {
                            effect.CurrentTechnique = effect.Techniques["SkinnedModelDepthTechnique"];
                            effect.Parameters["BoneRotations"].SetValue(rotations);
                            effect.Parameters["BoneTranslations"].SetValue(translations);
                            effect.Parameters["World"].SetValue(wmtx2);
                            effect.Parameters["View"].SetValue(MyGame.ShadowView);
                            effect.Parameters["Projection"].SetValue(
                                MyGame.ShadowProjections[mode]);
                        }
                        mesh.Draw();
                    }
                    break;
            }
        }


        //　何かと衝突したときに呼ぶ
        public override void GetDamage(Shot shot)
        {
            // A second hit on a barrel that is already broken does nothing, so the sound, the
            // explosion and the velocity are applied only once.
            if(this.state == TARU_STATE.BROKEN)
            {
                return ;
            }

            this.state = TARU_STATE.BROKEN;

            MyGame.PlaySE1("tarubroken");

            // tukidasase
            ParticleManage.AddExplosion(this.pos + new Vector3(0, 1, 0));
            // Only the direction of the shot is kept: a shot vpos of (3, 0, 4) normalizes to (0.6,
            // 0, 0.8) and scales to (0.024, 0, 0.032), which Update adds to pos on each frame.
            this.vpos = shot.vpos;
            this.vpos.Normalize();
            this.vpos *= 0.04f;
        }



        //　何かと衝突したときに呼ぶ
        public void GetDamage(Figure futtobi_figure)
        {
            // Same steps as the Shot overload but takes its direction from another figure's vpos;
            // it is not an override, so only callers holding a Taru reach it.
            if(this.state == TARU_STATE.BROKEN)
            {
                return ;
            }

            this.state = TARU_STATE.BROKEN;

            MyGame.PlaySE1("tarubroken");

            // tukidasase
            ParticleManage.AddExplosion(this.pos + new Vector3(0, 1, 0));
            this.vpos = futtobi_figure.vpos;
            this.vpos.Normalize();
            this.vpos *= 0.04f;
        }

    }
}
