/*
 * Drives one skinned enemy that attacks from range. A state machine in Update moves it through
 * walking, attacking, being hit, being knocked flying and getting up, and it picks animation frame
 * ranges from the Anm table. Walk steers toward a point near the hero and may queue a small or a
 * big shot through the shared ShotManage template. ShotManage's hit checks call GetDamage, which
 * lowers life and chooses a hit state. When the get-up animation ends at zero life, the enemy adds
 * to the score and leaves MainGame.EnemyList. Draw, DrawShadow and DrawDepth render the animated
 * bones with different shader techniques, and each is skipped beyond 20 units from the hero.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SkinnedModel;

namespace Gauntlet
{
    class Enemy3 : Enemy
    {
        enum ENEMY3_ANM
        {
            DEFAULT,		//ﾇﾙｧ
            KICK,			//ｷｯｸ
            PUNCH,			//ﾊﾟﾝﾁ(ﾐｷﾞ)
            PUNCH_LEFT,		//ｽｸﾜ｡ﾌﾞ
            JUMP_KICK,		//ﾄﾋﾞｹﾘ
            DAMAGE_BIG,		//大ﾀﾞﾒｰｼﾞ
            DAMAGE_KAIFUKU,	//起き上がり
            DAMAGE_SMALL,	//小ﾀﾞﾒｰｼﾞ
            WALK,			//歩き
            JUMP,			//火の玉
            SPECIAL,		//特殊攻撃
            TSUKAMARE,	//掴まれる
            CROUCH,	//しゃがみ
        };

        /// <summary>
        /// Each entry is a frame range plus a third value, handed to animationPlayer.Jump or
        /// FirstJump. The table is indexed by casting an ENEMY3_ANM member to int, so entries must
        /// keep the enum's order: KICK is index 1 and WALK is index 8. Only the DEFAULT and WALK
        /// entries have a third value other than -1.
        /// </summary>
        private ANMTBL[] Anm = new ANMTBL[]
	    {
		    new ANMTBL(  1.0f,   40.0f,   1.0f ),
		    new ANMTBL( 40.0f,   60.0f,  -1.0f ),
		    new ANMTBL( 80.0f,   89.0f,  -1.0f ),
		    new ANMTBL( 89.0f,   99.0f,  -1.0f ),
		    new ANMTBL( 99.0f,  139.0f,  -1.0f ),
		    new ANMTBL(139.0f,  159.0f,  -1.0f ),
		    new ANMTBL(159.0f,  201.0f,  -1.0f ),
		    new ANMTBL(201.0f,  221.0f,  -1.0f ),
		    new ANMTBL(221.0f,  254.0f, 221.0f ),
		    new ANMTBL(  1.0f,   40.0f,  -1.0f ),
		    new ANMTBL(254.0f,  274.0f,  -1.0f ),
		    new ANMTBL(327.0f,  349.0f,  -1.0f ),
		    new ANMTBL(132.0f,  150.0f,  -1.0f ),
		    new ANMTBL(153.0f,  158.0f,  -1.0f ),
	    };

        //正規化テクスチャ
        Texture normal_tex = Program.game.Content.Load<Texture>("texture\\Enemy3_NRM");

        //スペキュラーテクスチャ
        Texture spec_tex = Program.game.Content.Load<Texture>("texture\\Enemy3_SPEC");

        /// <summary>
        /// The base class loads fbx\enemy3, and this constructor needs SkinningData in model.Tag or
        /// it throws. It starts the "Take 001" clip, jumps straight to the walk frames 221–254, and
        /// starts in WALK with 500 of 500 life.
        /// </summary>
        public Enemy3(string name, Vector3 pos, int id)
            : base(pos, 0, "fbx\\enemy3")
        {
            this.id = id;

            //スキニングを適応（これで簡単にボーンが取れるようになる）
            SkinningData skinningData = model.Tag as SkinningData;
            if (skinningData == null)
            {
                throw new InvalidOperationException
                    ("This model does not contain a SkinningData tag.");
            }
            animationPlayer = new AnimationPlayer(skinningData, true);
            AnimationClip clip = skinningData.AnimationClips["Take 001"];
            animationPlayer.StartClip(clip);

            //アニメーション開始
            animationPlayer.FirstJump(Anm[(int)ENEMY3_ANM.WALK]);

            //初期化
            state = ENEMY_STATE.WALK;
            life = 500;
            max_life = 500;

            type = FIGURE_TYPE.ENEMY;
            this.name = name;
        }

        /// <summary>
        /// Moves 0.02 units per update (the unit direction divided by 50) toward this enemy's own
        /// point on a 0.7-unit circle around the hero, with 10 degrees per id so enemies spread
        /// out. For id 9 the angle is 90°, so the target is X = hero X − 0.7 and Z = hero Z.
        /// </summary>
        private void Walk()
        {
            //ID毎に１０度ずつずらした位置を目標にする
            Vector3 v = new Vector3();
            Vector3 target = new Vector3();
            Vector3 old_pos = pos;

            target.X = MainGame.Hero.pos.X - (float)Math.Sin(MathHelper.ToRadians(id * 10)) * 0.7f;
            target.Z = MainGame.Hero.pos.Z + (float)Math.Cos(MathHelper.ToRadians(id * 10)) * 0.7f;

            v = target - pos;
            v.Y = 0.0f;
            v.Normalize();
            v /= 50.0f;

            //7:1の割合でプレイヤーを追尾
            if (((MyGame.VBlankCnt / 120) % 8) > 6)
            {
                // VBlankCnt / 120 counts 120-tick periods, and modulo 8 only period 7 exceeds 6.
                // So the enemy backs away for one period in eight and chases the hero for the
                // other seven.
                v *= -1.0f;
            }
            pos += v;

            Vector3 normal;
            float hd = MapManage.HeightCheck(pos, out normal);
            // A step that changes ground height by more than 0.2 is undone, and the enemy is set
            // back onto the ground at its previous position, so it cannot climb or drop steep
            // edges. Smaller differences are followed by setting Y to the new ground height.
            if (Math.Abs(hd - pos.Y) > 0.2f)
            {
                pos = old_pos;
                hd = MapManage.HeightCheck(pos, out normal);
                pos.Y = hd;
            }
            else
            {
                pos.Y = hd;
            }

            TurnToHero();

            Vector3 enemyToHero = pos - MainGame.Hero.pos;
            // Small attack: within 2 units of the hero, each update has a 9-in-1000 chance from
            // MyGame.rand. The shot is written into the shared ShotManage.shot template and copied
            // by Add, so fields not set here, such as life, keep the template's previous values.
            if (hd + 0.1f > pos.Y && (MyGame.rand.Next(1000) < 9) && enemyToHero.Length() < 2.0f )
            {
                //ショット設定
                ShotManage.shot.pos = pos + new Vector3(0.0f, 0.7f, 0.0f);
                ShotManage.shot.shot_type = Shot.SHOT_TYPE.SMALL;
                ShotManage.shot.shot_owner = Shot.SHOT_OWNER.ENEMY;
                ShotManage.shot.rot.Y = this.rot.Y;
                ShotManage.shot.delay = 0;
                ShotManage.shot.age = 2;

                // The offset (0,0,0.3) rotated by rot.Y − 90° works out, with TurnToHero's angle,
                // to the direction from the enemy toward the hero. The shot starts 0.3 ahead and
                // then moves only 0.0003 per update (offset / 1000). With age 2 it lives two
                // updates, covering a 0.5 radius.
                Vector3 svpos = new Vector3(0.0f, 0.0f, 0.3f);
                svpos = Vector3.Transform(svpos, Matrix.CreateRotationY(this.rot.Y - MathHelper.ToRadians(90.0f)));
                ShotManage.shot.vpos = svpos;
                ShotManage.shot.pos += ShotManage.shot.vpos;
                ShotManage.shot.vpos /= 1000.0f;
                ShotManage.shot.length = 0.5f;
                ShotManage.shot.power = 5;

                ShotManage.Add(ref ShotManage.shot);

                // punch_rl is flipped after each use, so while it holds 0 or 1, successive small
                // attacks alternate between the PUNCH and PUNCH_LEFT entries. The return stops the
                // big attack from also firing in the same update.
                animationPlayer.Jump(Anm[(int)ENEMY3_ANM.PUNCH + punch_rl]);
                state = ENEMY_STATE.PUNCH;
                punch_rl ^= 1;
                return;
            }

            // Big attack, reached only when the small one did not fire, at 3 in 1000 per update.
            // With delay 15 and age 17, hit checks skip the shot until delay reaches 0 after 15
            // updates, leaving it about two updates to land. It moves 0.03 per update (offset /
            // 10), with a 1.5 radius and power 10.
            if (hd + 0.1f > pos.Y && (MyGame.rand.Next(1000) < 3) && enemyToHero.Length() < 2.0f )
            {
                //ショット設定
                ShotManage.shot.pos = pos + new Vector3(0.0f, 0.2f, 0.0f);
                ShotManage.shot.shot_type = Shot.SHOT_TYPE.BIG;
                ShotManage.shot.shot_owner = Shot.SHOT_OWNER.ENEMY;
                ShotManage.shot.delay = 15;
                ShotManage.shot.rot.Y = this.rot.Y;
                ShotManage.shot.age = 17;

                Vector3 svpos = new Vector3(0.0f, 0.0f, 0.3f);
                svpos = Vector3.Transform(svpos, Matrix.CreateRotationY(this.rot.Y - MathHelper.ToRadians(90.0f)));
                ShotManage.shot.vpos = svpos;
                ShotManage.shot.pos += ShotManage.shot.vpos;
                ShotManage.shot.vpos /= 10.0f;
                ShotManage.shot.length = 1.5f;
                ShotManage.shot.power = 10;

                ShotManage.Add(ref ShotManage.shot);

                animationPlayer.Jump(Anm[(int)ENEMY3_ANM.KICK]);
                state = ENEMY_STATE.KICK;
                return;

            }

        }

        /// <summary>
        /// Sets the yaw from the enemy-minus-hero vector as Atan2(X, Z) − 90°. Draw adds 270° to
        /// this when building the world matrix, and Walk subtracts 90° more when aiming shots.
        /// </summary>
        private void TurnToHero()
        {
            //敵→プレイヤーベクトル
            Vector3 etop = pos - MainGame.Hero.pos;
            rot.Y = (float)Math.Atan2(etop.X, etop.Z) + MathHelper.ToRadians(-90.0f);

        }

        private bool Punch()
        {
            return (false);
        }

        private void Jump()
        {
        }









        //-------------------------------------------------
        // 更新
        //-------------------------------------------------
        public override void Update(GameTime gameTime)
        {
            //プレイヤーから遠い場所なら、動作させない
            Vector3 v = pos - MainGame.Hero.pos;
            // Enemies more than 20 units from the hero are frozen completely, animation included.
            // The three draw methods use the same radius.
            if (v.Length() > 20.0f)
            {
                return;
            }

            //アニメーション更新
            animationPlayer.Update(gameTime.ElapsedGameTime, true);

            float hd;
            Vector3 normal;
            //レディ状態
            if (MainGame.state != MainGame.MAINGAME_STATE.MAIN_GAME)
            {
                // Outside MAIN_GAME the animation still advances, but the enemy only stays on the
                // ground and faces the hero, so no attacks or state changes happen.
                pos.Y = MapManage.HeightCheck(pos, out normal);
                TurnToHero();
                return;
            }

            //挙動アルゴリズム
            switch (state)
            {
                //歩き
                case ENEMY_STATE.WALK:

                    Walk();
                    break;
                case ENEMY_STATE.PUNCH:
                    // PUNCH and KICK only wait for their animation to end before returning to
                    // WALK. The damage comes from the shot that Walk already queued.
                    if (animationPlayer.IsEnd())
                    {
                        animationPlayer.Jump(Anm[(int)ENEMY3_ANM.WALK]);
                        state = ENEMY_STATE.WALK;
                    }

                    break;
                case ENEMY_STATE.KICK:
                    if (animationPlayer.IsEnd())
                    {
                        animationPlayer.Jump(Anm[(int)ENEMY3_ANM.WALK]);
                        state = ENEMY_STATE.WALK;
                    }
                    break;
                //ダメージ小
                case ENEMY_STATE.DAMAGE_SMALL:
                    // A small hit keeps whatever vpos already held, adds gravity of 0.005 per
                    // update and clamps to the ground. It returns to WALK when the animation ends,
                    // whatever its height.
                    vpos.Y -= 0.005f;
                    pos += vpos;
                    hd = MapManage.HeightCheck(pos, out normal);
                    if (pos.Y < hd)
                    {
                        pos.Y = hd;
                    }
                    if (animationPlayer.IsEnd())
                    {
                        animationPlayer.Jump(Anm[(int)ENEMY3_ANM.WALK]);
                        state = ENEMY_STATE.WALK;
                    }
                    break;
                //ダメージ吹っ飛び
                case ENEMY_STATE.DAMAGE_FUTTOBI:
                    // Knockback arc: starting from vpos.Y = 0.12 set in GetDamage, gravity of
                    // 0.005 per update makes the enemy rise for 24 updates before it falls.
                    vpos.Y -= 0.005f;
                    pos += vpos;
                    hd = MapManage.HeightCheck(pos, out normal);
                    {
                        int i;
                        // If the ground at the new spot is more than 0.15 above the enemy, it is
                        // stepped back along its horizontal velocity until the ground there is low
                        // enough, for at most 200 steps.
                        for ( i = 0; i < 200; ++i )
                        {
                            if ( hd <= pos.Y + 0.15f )
                            {
                                break;
                            }
                            pos.X -= vpos.X;
                            pos.Z -= vpos.Z;
                            hd = MapManage.HeightCheck(pos, out normal);
                        }
                    }

                    // The enemy lands only once it has dropped below the ground; it then switches
                    // to the get-up animation and state.
                    if (pos.Y < hd)
                    {
                        pos.Y = hd;

                        animationPlayer.Jump(Anm[(int)ENEMY3_ANM.DAMAGE_KAIFUKU]);
                        state = ENEMY_STATE.DAMAGE_KAIFUKU;
                    }
                    break;
                //ダメージ起き上がり
                case ENEMY_STATE.DAMAGE_KAIFUKU:
                    // vpos is cleared here because DAMAGE_SMALL reuses it without resetting it.
                    // When the get-up animation ends, a living enemy walks again; one at 0 life
                    // adds 350 to the score, removes itself from MainGame.EnemyList and sets
                    // delete_flag.
                    vpos = new Vector3(0.0f, 0.0f, 0.0f);
                    if (animationPlayer.IsEnd())
                    {
                        if (life > 0)
                        {
                            animationPlayer.Jump(Anm[(int)ENEMY3_ANM.WALK]);
                            state = ENEMY_STATE.WALK;
                        }
                        else
                        {
                            MainGame.score += 350;
                            MainGame.EnemyList.Remove(this);
                            delete_flag = true;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Points the shared enemy meter at this enemy, with the bar going from old_life to life
        /// against max_life and display_time 180. ContentManager caches assets by name, so loading
        /// the face texture on every hit returns the texture already loaded.
        /// </summary>
        public override void SetMeter(int life, int old_life)
        {
            //メーター設定
            MainGame.enemy_meter.name = this.name;
            MainGame.enemy_meter.face_tex = Program.game.Content.Load<Texture2D>("texture\\enemyface3");
            MainGame.enemy_meter.meter_max = this.max_life;
            MainGame.enemy_meter.meter_length = life;
            MainGame.enemy_meter.meter_length_old = old_life;
            MainGame.enemy_meter.display_time = 180;
        }

        //ダメージ
        public override void GetDamage(Shot shot)
        {
            //掴まれ中ならダメージなし
            if (state == ENEMY_STATE.TSUKAMARE)
            {
                return;
            }
            //吹っ飛び中なら無敵
            if (state == ENEMY_STATE.DAMAGE_FUTTOBI)
            {
                return;
            }
            // Hits are ignored while grabbed (TSUKAMARE), while flying and once life is 0. So a
            // shot that overlaps for several updates cannot keep knocking a flying enemy, and a
            // dead enemy takes no more damage.
            if (life == 0)
            {
                return;
            }

            rot.Y = MainGame.Hero.rot.Y + MathHelper.ToRadians(180.0f);

            //ライフを減らす
            int old_life = life;
            // Life is clamped at 0. For example, life 8 hit by a power-10 big shot goes to 0, and
            // that alone forces the knockback branch below.
            life -= shot.power;
            if (life < 0)
            {
                life = 0;
            }
            //のけぞりモードへ

            SetMeter(life, old_life);

            TurnToHero();
            // Big and special shots, and any lethal hit, knock the enemy flying. Its horizontal
            // velocity is the shot's vpos, or for SPECIAL 0.04 per update straight away from the
            // shot (a unit vector divided by 25), plus 0.12 upward. The explosion uses the enemy's
            // X and Z at the shot's height.
            if ((shot.shot_type == Shot.SHOT_TYPE.BIG) ||
                (shot.shot_type == Shot.SHOT_TYPE.SPECIAL) ||
                (life == 0))
            {
                state = ENEMY_STATE.DAMAGE_FUTTOBI;
                vpos = shot.vpos;
                if (shot.shot_type == Shot.SHOT_TYPE.SPECIAL)
                {
                    vpos = pos - shot.pos;
                    vpos.Normalize();
                    vpos /= 25.0f;
                }
                vpos.Y = 0.12f;

                animationPlayer.Jump(Anm[(int)ENEMY3_ANM.DAMAGE_BIG]);

                MyGame.PlaySE1("naguru");
                ParticleManage.AddExplosion( new Vector3(pos.X, shot.pos.Y, pos.Z) ) ;
            }
            else if (shot.shot_type == Shot.SHOT_TYPE.SMALL)
            {
                if (state != ENEMY_STATE.DAMAGE_FUTTOBI)
                {
                    state = ENEMY_STATE.DAMAGE_SMALL;
                    animationPlayer.Jump(Anm[(int)ENEMY3_ANM.DAMAGE_SMALL]);
                }
                MyGame.PlaySE1("naguru");
                ParticleManage.AddExplosion(shot.pos);
            }
        }

        /// <summary>
        /// While a dead enemy plays its get-up animation, (VBlankCnt / 2) % 2 is 0 for two ticks in
        /// every four, and the enemy is not drawn on those ticks, so it blinks.
        /// </summary>
        public override void Draw()
        {
            //点滅
            if (((MyGame.VBlankCnt / 2) % 2) == 0)
            {
                if (life == 0 && state == ENEMY_STATE.DAMAGE_KAIFUKU)
                {
                    return;
                }
            }

            //プレイヤーから遠い場所なら、描画させない
            Vector3 v = pos - MainGame.Hero.pos;
            if (v.Length() > 20.0f)
            {
                return;
            }

            //3Dﾓﾃﾞﾙの描画
            Quaternion[] rots = animationPlayer.GetSkinRotations();
            Vector3[] trans = animationPlayer.GetSkinTraslations();
            // Every effect of every mesh gets the bone pose, the camera matrices, the light, the
            // normal, specular and IBL maps, and all three shadow maps with their projections
            // before mesh.Draw.
            Matrix world = Matrix.CreateRotationY(rot.Y + MathHelper.ToRadians(270.0f)) * Matrix.CreateTranslation(new Vector3(pos.X, pos.Y, pos.Z));
            Matrix viewmat = MyGame.view;

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    Vector3 Interest = MainGame.Hero.pos;

                    effect.CurrentTechnique = effect.Techniques["SkinnedModelTechnique"];

                    effect.Parameters["Interest"].SetValue(Interest);

                    effect.Parameters["BoneRotations"].SetValue(rots);
                    effect.Parameters["BoneTranslations"].SetValue(trans);

                    effect.Parameters["World"].SetValue(world);
                    effect.Parameters["View"].SetValue(viewmat);

                    effect.Parameters["Projection"].SetValue(MyGame.projection);

                    effect.Parameters["LightPosition"].SetValue(MyGame.lightPosition);
                    effect.Parameters["NormalMap"].SetValue(normal_tex);
                    effect.Parameters["SpecMap"].SetValue(spec_tex);
                    effect.Parameters["IBLMap"].SetValue(MyGame.ibl_tex);
                    effect.Parameters["CameraPosition"].SetValue(MyGame.cameraPos);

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

        /// <summary>
        /// Renders the skinned pose with the depth technique from the shadow view. mode selects
        /// which MyGame.ShadowProjections entry to use, matching the three shadow maps that Draw
        /// reads. Unlike Draw, this world matrix includes the up_dir rotation.
        /// </summary>
        public override void DrawShadow(int mode)
        {
            //プレイヤーから遠い場所なら、描画させない
            Vector3 v = pos - MainGame.Hero.pos;
            if (v.Length() > 20.0f)
            {
                return;
            }

            //3Dﾓﾃﾞﾙの描画
            Quaternion[] rots = animationPlayer.GetSkinRotations();
            Vector3[] trans = animationPlayer.GetSkinTraslations();
            Matrix world = Matrix.CreateRotationY(rot.Y + MathHelper.ToRadians(270.0f)) * Matrix.CreateFromQuaternion(up_dir) * Matrix.CreateTranslation(new Vector3(pos.X, pos.Y, pos.Z));

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    effect.CurrentTechnique = effect.Techniques["SkinnedModelDepthTechnique"];
                    effect.Parameters["BoneRotations"].SetValue(rots);
                    effect.Parameters["BoneTranslations"].SetValue(trans);
                    effect.Parameters["World"].SetValue(world);

                    effect.Parameters["View"].SetValue(MyGame.ShadowView);
                    effect.Parameters["Projection"].SetValue(MyGame.ShadowProjections[mode]);
                }

                mesh.Draw();
            }

        }

        /// <summary>
        /// Uses the same depth technique and up_dir rotation as DrawShadow, but through the main
        /// camera's view and projection, with the light position also set.
        /// </summary>
        public override void DrawDepth()
        {
            //プレイヤーから遠い場所なら、描画させない
            Vector3 v = pos - MainGame.Hero.pos;
            if (v.Length() > 20.0f)
            {
                return;
            }

            //3Dﾓﾃﾞﾙの描画
            Quaternion[] rots = animationPlayer.GetSkinRotations();
            Vector3[] trans = animationPlayer.GetSkinTraslations();
            Matrix world = Matrix.CreateRotationY(rot.Y + MathHelper.ToRadians(270.0f)) * Matrix.CreateFromQuaternion(up_dir) * Matrix.CreateTranslation(new Vector3(pos.X, pos.Y, pos.Z));
            Matrix viewmat = MyGame.view;

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    effect.CurrentTechnique = effect.Techniques["SkinnedModelDepthTechnique"];

                    effect.Parameters["BoneRotations"].SetValue(rots);
                    effect.Parameters["BoneTranslations"].SetValue(trans);
                    effect.Parameters["World"].SetValue(world);
                    effect.Parameters["View"].SetValue(viewmat);
                    effect.Parameters["Projection"].SetValue(MyGame.projection);
                    effect.Parameters["LightPosition"].SetValue(MyGame.lightPosition);
                }

                mesh.Draw();
            }
        }
    }
}
