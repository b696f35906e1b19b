/*
 * Defines an enemy figure that walks around the hero, fires shots at random, and reacts to hits
 * with knockback, damage animations and removal at zero life. Each update first culls by distance
 * to the hero, then advances the skinned animation and runs the branch for the current
 * ENEMY_STATE; most branches end by jumping the animation back to WALK. Hits arrive through
 * GetDamage or Nagerare, which lower life, refresh the shared enemy health meter and switch the
 * state. Shots reuse the static ShotManage.shot template, so its fields are filled in full before
 * each ShotManage.Add. The three draw methods feed the same skinned bone data to different shader
 * techniques.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SkinnedModel;

namespace Gauntlet
{
    class Enemy : Figure
    {
        /// <summary>
        /// Names the rows of Anm; the cast value is the array index, so members must stay in the
        /// same order as the table rows (WALK is 8, PUNCH 2, PUNCH_LEFT 3).
        /// </summary>
        private enum ENEMY_ANM
        {
            DEFAULT,
            KICK,
            PUNCH,
            PUNCH_LEFT,
            JUMP_KICK,
            DAMAGE_BIG,
            DAMAGE_KAIFUKU,
            DAMAGE_SMALL,
            WALK,
            JUMP,
            SPECIAL,
            TSUKAMARE,
            CROUCH,
        }

        public enum ENEMY_STATE
        {
            STOP,
            WALK,
            PUNCH,
            KICK,
            SPECIAL,
            JUMP,
            JUMP_KICK,
            CROUCH,
            DAMAGE_FUTTOBI,
            DAMAGE_SMALL,
            DAMAGE_KAIFUKU,
            TSUKAMARE,
        }

        /// <summary>
        /// Current behaviour, read by Update's switch and by the damage methods, which ignore hits
        /// while TSUKAMARE or DAMAGE_FUTTOBI.
        /// </summary>
        public ENEMY_STATE state;
        /// <summary>
        /// Offset added to PUNCH when picking the attack animation; Walk toggles it between 0 and 1
        /// with XOR, so successive small shots alternate rows 2 and 3.
        /// </summary>
        public int punch_rl;

        /// <summary>
        /// Frame ranges into the single "Take 001" clip, indexed by (int)ENEMY_ANM; for example
        /// WALK reads row 8, frames 221 to 254 with third value 221, while the one-shot attack rows
        /// carry -1.
        /// </summary>
        private SkinnedModel.ANMTBL[] Anm = new SkinnedModel.ANMTBL[]
        {
             new SkinnedModel.ANMTBL(1,40,1),		//	STOP
			new SkinnedModel.ANMTBL(40,60,-1),
			new SkinnedModel.ANMTBL(80,89,-1),
			new SkinnedModel.ANMTBL(89,99,-1),
			new SkinnedModel.ANMTBL(99,139,-1),
			new SkinnedModel.ANMTBL(139,159,-1),
			new SkinnedModel.ANMTBL(159,201,-1),
			new SkinnedModel.ANMTBL(201,221,-1),
			new SkinnedModel.ANMTBL(221,254,221),
			new SkinnedModel.ANMTBL(1,40,-1),
			new SkinnedModel.ANMTBL(254,274,-1),
			new SkinnedModel.ANMTBL(327,349,327),
			new SkinnedModel.ANMTBL(132,150,-1),
			new SkinnedModel.ANMTBL(153,158,-1),
		};

        public bool boss_flag = false;

        /// <summary>
        /// Normal and specular maps loaded once per enemy and bound to every mesh effect in Draw.
        /// </summary>
        Texture normal_tex;
        Texture spec_tex;

        /// <summary>
        /// SkinningData must be present on the model's Tag or construction throws before any state
        /// is set.
        /// </summary>
        public Enemy(Vector3 pos,int id,String fbx) : base(fbx,pos,0)
        {
            normal_tex = Program.game.Content.Load<Texture>(@"texture\hero1_nm");
            spec_tex = Program.game.Content.Load<Texture>(@"texture\hero_spec");

            //骨格ロゴを取得するならば,SkinningDataは必ず必要になる
            this.id = id;
            SkinningData skinningData = model.Tag as SkinningData;
            if (skinningData == null) throw new InvalidOperationException("This model does not contain a SkinningData tag.");

            // Create an animation player, and start decoding an animation clip.
            animationPlayer = new AnimationPlayer(skinningData,true);

            // Every animation is a frame range of this one clip, so FirstJump then moves straight
            // to the WALK range.
            AnimationClip clip = skinningData.AnimationClips["Take 001"];

            animationPlayer.StartClip(clip);

            animationPlayer.FirstJump(Anm[(int)ENEMY_ANM.WALK]);

            state = ENEMY_STATE.WALK;

            // Life starts at 500; SetMeter uses max_life as the meter's full length.
            life = 500;
            max_life = 500;

            type = FIGURE_TYPE.ENEMY;

            Vector3 vec;
            // A height of 1000 from HeightCheck is treated as "no ground here": the enemy is
            // flagged for deletion and never added to EnemyList.
            pos.Y = MapManage.HeightCheck(pos, out vec);
            if (pos.Y == 1000f)
            {
                this.delete_flag = true;
                return;
            }
            MainGame.EnemyList.Add(this);
        }

        /// <summary>
        /// Moves a fixed step toward a point near the hero, keeps the enemy on walkable ground,
        /// turns it to face the hero, then may fire a small or big shot, which switches to PUNCH or
        /// KICK.
        /// </summary>
        void Walk()
        {
            Vector3 advance = Vector3.Zero;

            Vector3 target_pos = Vector3.Zero;
            Vector3 oldpos = this.pos;
            //対象のいる方向ベクトルを取得
            target_pos.X = (float)(MainGame.Hero.pos.X - (Math.Sin(MathHelper.ToRadians(10*id))*0.7f));
            target_pos.Z = (float)(MainGame.Hero.pos.Z + (Math.Cos(MathHelper.ToRadians(10*id))*0.7f));

            advance = target_pos - this.pos;
            advance.Y = 0;
            // Y is zeroed before normalizing so the step is purely horizontal; dividing by 50
            // makes it 0.02 units per update.
            advance.Normalize();
            advance /= 50;
            //歩いたり下がったりを繰り返す
            if ((MyGame.VBlankCnt / 120 % 8 > 6))
            {
                advance *= -1;
            }
            this.pos += advance;

            //プレイヤーの移動先の高さを取得

            Vector3 normal_vec;//そのポイントの法線ベクトル
            float hitPoint;//移動先のポイント


            hitPoint = MapManage.HeightCheck(this.pos, out normal_vec);

            //段差が大きすぎる場合は元の位置に戻す
            if (Math.Abs(hitPoint - this.pos.Y) > 0.2f)
            {
                this.pos = oldpos;
                hitPoint = MapManage.HeightCheck(this.pos, out normal_vec);
            }

            this.pos.Y = hitPoint;


            TurnToHero();

            //発射
            if (hitPoint+0.1f > this.pos.Y && MyGame.rand.Next(1000) < 9)
            {
                ShotManage.shot.pos = this.pos + new Vector3(0, 0.7f, 0);
                ShotManage.shot.shot_type = Shot.SHOT_TYPE.SMALL;
                ShotManage.shot.shot_owner = Shot.SHOT_OWNER.ENEMY;
                ShotManage.shot.rot.Y = this.rot.Y;
                ShotManage.shot.delay = 0;
                ShotManage.shot.age = 2;
                // The base velocity (0,0,0.3) is rotated by the facing minus 90°; the shot spawns
                // one full step ahead, then its velocity is cut to a thousandth, 0.0003 per step.
                Vector3 a = new Vector3(0, 0, 0.3f);
                a = Vector3.Transform(a, Matrix.CreateRotationY(this.rot.Y - MathHelper.ToRadians(90f)));
                ShotManage.shot.vpos = a;
                ShotManage.shot.pos += ShotManage.shot.vpos;
                ShotManage.shot.vpos /= 1000;
                ShotManage.shot.length = 0.5f;
                ShotManage.shot.power = 5;

                // Passed by ref after every field is set, because the same static template is
                // reused for every shot.
                ShotManage.Add(ref ShotManage.shot);

                //アニメーション遷移
                animationPlayer.Jump(Anm[(int)ENEMY_ANM.PUNCH+punch_rl]);

                state = ENEMY_STATE.PUNCH;
                punch_rl ^= 0x1;
            }
            else if (hitPoint + 0.1f > this.pos.Y && MyGame.rand.Next(1000) < 3)
            {//遠距離発射

                ShotManage.shot.pos = this.pos + new Vector3(0, 0.2f, 0);
                ShotManage.shot.shot_type = Shot.SHOT_TYPE.BIG;
                ShotManage.shot.shot_owner = Shot.SHOT_OWNER.ENEMY;
                ShotManage.shot.delay = 15;
                ShotManage.shot.rot.Y = this.rot.Y;
                ShotManage.shot.age = 17;
                // Same spawn rule as the small shot, but the velocity is only divided by 10 (0.03
                // per step), with a 15 delay, longer length and power 10.
                Vector3 a = new Vector3(0, 0, 0.3f);
                a = Vector3.Transform(a, Matrix.CreateRotationY(this.rot.Y - MathHelper.ToRadians(90f)));
                ShotManage.shot.vpos = a;
                ShotManage.shot.pos += ShotManage.shot.vpos;
                ShotManage.shot.vpos /= 10;
                ShotManage.shot.length = 1.5f;
                ShotManage.shot.power = 10;

                ShotManage.Add(ref ShotManage.shot);

                //アニメーション遷移
                animationPlayer.Jump(Anm[(int)ENEMY_ANM.KICK]);

                state = ENEMY_STATE.KICK;
            }
        }

        /// <summary>
        /// Sets rot.Y from the hero-to-enemy direction minus 90°; Draw adds 270° back when building
        /// the world matrix.
        /// </summary>
        void TurnToHero()
        {

            
            //↓方向変換
            Vector3 target_vec = this.pos - MainGame.Hero.pos;//対象のいる方向ベクトルを取得
            rot.Y = (float)Math.Atan2(target_vec.X, target_vec.Z) + MathHelper.ToRadians(-90f);
        }

        bool Punch()
        {
            return false;
        }

        void Jump()
        {

        }

        /// <summary>
        /// Does nothing at all, not even animation, while the enemy is more than 20 units from the
        /// hero.
        /// </summary>
        public override void Update(GameTime gameTime)
        {

            Vector3 check_vec = pos - MainGame.Hero.pos;
            //カメラから離れたら処理をしない
            if (check_vec.Length() > 20f) return;

            animationPlayer.Update(gameTime.ElapsedGameTime,true);

            // Outside MAIN_GAME the enemy only stays glued to the ground and keeps facing the
            // hero, with no movement or attacks.
            if (MainGame.state != MainGame.MAINGAME_STATE.MAIN_GAME)
            {//死んでるとき、勝利、敗北演出の時は、何もしない
                Vector3 normal_vec;

                pos.Y = MapManage.HeightCheck(pos, out normal_vec);

                TurnToHero();
                return;
            }

             float hitPoint;//移動先のポイント
             Vector3 normal_vec2;//そのポイントの法線ベクトル
            
            switch (state)
            {
                case ENEMY_STATE.WALK:
                    {
                        Walk();
                        break;
                    }
                case ENEMY_STATE.PUNCH:
                    {
                        // Attack states hold until the one-shot animation finishes, then return to
                        // walking.
                        if(animationPlayer.IsEnd())
                        {
                            animationPlayer.Jump(Anm[(int)ENEMY_ANM.WALK]);
                            state = ENEMY_STATE.WALK;
                        }

                        break;
                    }
                case ENEMY_STATE.KICK:
                    {
                        if (animationPlayer.IsEnd())
                        {
                            animationPlayer.Jump(Anm[(int)ENEMY_ANM.WALK]);
                            state = ENEMY_STATE.WALK;
                        }
                        break;
                    }
                case ENEMY_STATE.DAMAGE_SMALL:
                    {
                        // Gravity of 0.005 per update is added to the velocity carried over from
                        // earlier, and the enemy is clamped to the ground instead of landing into
                        // another state.
                        vpos.Y -= 0.005f;
                        pos += vpos;

                        hitPoint = MapManage.HeightCheck(pos, out normal_vec2);

                        if (pos.Y < hitPoint) pos.Y = hitPoint;
                        if (animationPlayer.IsEnd())
                        {
                            animationPlayer.Jump(Anm[(int)ENEMY_ANM.WALK]);
                            state = ENEMY_STATE.WALK;
                        }

                        break;
                    }
                // Airborne knockback: applies gravity, pushes the enemy out of terrain it flew
                // into, and on touching the ground switches to DAMAGE_KAIFUKU.
                case ENEMY_STATE.DAMAGE_FUTTOBI:
                    {
                        vpos.Y -= 0.005f;
                        pos += vpos;


                        hitPoint = MapManage.HeightCheck(pos, out normal_vec2);
                        // If the ground is more than 0.15 above the feet, the enemy is stepped
                        // back horizontally by its own velocity, at most 200 steps, until it is
                        // out of the wall.
                        for (int n = 0; n != 200; ++n)
                        {
                            if(hitPoint <= pos.Y + 0.15f) break;
                            pos.X -= vpos.X;
                            pos.Z -= vpos.Z;
                            hitPoint = MapManage.HeightCheck(pos, out normal_vec2);
                        }

                        // Landing snaps to the ground height and starts the recovery animation.
                        if (pos.Y < hitPoint)
                        {
                            pos.Y = hitPoint;
                            animationPlayer.Jump(Anm[(int)ENEMY_ANM.DAMAGE_KAIFUKU]);
                            state = ENEMY_STATE.DAMAGE_KAIFUKU;
                        }

                        break;
                    }
                case ENEMY_STATE.DAMAGE_KAIFUKU:
                    {
                        // Velocity is cleared every update here, so a later DAMAGE_SMALL starts
                        // from rest.
                        vpos = new Vector3(0,0,0);
                        if (animationPlayer.IsEnd())
                        {
                            // Death is resolved only once the recovery animation ends: 350 points,
                            // removal from EnemyList and the delete flag; otherwise the enemy
                            // walks again.
                            if (life <= 0)
                            {
                                MainGame.score += 350;
                                MainGame.EnemyList.Remove(this);
                                this.delete_flag = true;
                            }
                            else
                            {
                                animationPlayer.Jump(Anm[(int)ENEMY_ANM.WALK]);
                                state = ENEMY_STATE.WALK;
                            }
                        }
                        break;
                    }
                default:
                    break;
            }
            

            
        }

        /// <summary>
        /// Throws the enemy straight away from the hero: horizontal speed 1/15 per update, upward
        /// 0.12, and 50 damage clamped at 0 (life 30 becomes 0).
        /// </summary>
        public void Nagerare()
        {
            state = ENEMY_STATE.DAMAGE_FUTTOBI;
            vpos = this.pos - MainGame.Hero.pos;
            vpos.Normalize();
            vpos /= 15f;
            vpos.Y = 0.12f ;
            animationPlayer.Jump(Anm[(int)ENEMY_ANM.DAMAGE_BIG]);
            MyGame.PlaySE0("nage");

            int old = life;
            life -= 50;
            if (life < 0) life = 0;
            SetMeter(life, old);
        }

        public void JumpAnimationTsukamare()
        {
            animationPlayer.Jump(Anm[(int)ENEMY_ANM.TSUKAMARE]);

        }
        public void JumpAnimationWalk()
        {
            animationPlayer.Jump(Anm[(int)ENEMY_ANM.WALK]);
        }

        /// <summary>
        /// Overwrites the single shared enemy meter, so it always shows the enemy hit last;
        /// display_time 3*60 is 180 counts, and the face texture is looked up on every call.
        /// </summary>
        public virtual void SetMeter(int life,int old_life)
        {
            MainGame.enemy_meter.name = this.name;
            MainGame.enemy_meter.face_tex = Program.game.Content.Load<Texture2D>(@"texture\enemyface");
            MainGame.enemy_meter.meter_max = this.max_life;
            MainGame.enemy_meter.meter_length = life;
            MainGame.enemy_meter.meter_length_old = old_life;
            MainGame.enemy_meter.display_time = 3*60;
        }

        //攻撃毎にダメージ
        public void GetDamage(Enemy futtobi_enemy)
        {
            // Grabbed, already flying or already dead enemies ignore further hits.
            if (state == ENEMY_STATE.TSUKAMARE) return;
            if (state == ENEMY_STATE.DAMAGE_FUTTOBI) return;
            if (life == 0) return;

            this.rot.Y = futtobi_enemy.rot.Y;
            int old = life;
            life -= 50;
            if (life < 0) life = 0;
            SetMeter(life, old);

            state = ENEMY_STATE.DAMAGE_FUTTOBI;
            this.vpos = futtobi_enemy.vpos;
            vpos.Y = 0.12f;
            animationPlayer.Jump(Anm[(int)ENEMY_ANM.DAMAGE_BIG]);
            MyGame.PlaySE1("naguru");
            // The explosion uses this enemy's X and Z but the thrown enemy's height.
            ParticleManage.AddExplosion(new Vector3(this.pos.X, futtobi_enemy.pos.Y, this.pos.Z));
        }

        /// <summary>
        /// Shot hit: subtracts shot.power, clamped at 0, then chooses knockback or a small flinch
        /// from the shot type.
        /// </summary>
        public override void GetDamage(Shot shot)
        {
            if (state == ENEMY_STATE.TSUKAMARE) return;
            if (state == ENEMY_STATE.DAMAGE_FUTTOBI) return;
            if (life == 0) return;

            this.rot.Y = MainGame.Hero.rot.Y + MathHelper.ToRadians(180f);

            int old = life;
            life -= shot.power;
            if (life < 0) life = 0;
            SetMeter(life, old);

            // Runs after the rotation above, so the enemy ends up facing the hero.
            TurnToHero();

            // BIG and SPECIAL shots, or any shot that brings life to 0, knock the enemy flying
            // with the shot's velocity and a 0.12 lift.
            if (shot.shot_type == Shot.SHOT_TYPE.BIG || shot.shot_type == Shot.SHOT_TYPE.SPECIAL || life == 0)
            {
                state = ENEMY_STATE.DAMAGE_FUTTOBI;
                this.vpos = shot.vpos;
                if(shot.shot_type == Shot.SHOT_TYPE.SPECIAL)
                {
                    // SPECIAL replaces that velocity with the direction from the shot to the enemy
                    // at 1/25 speed, so it pushes outward from the shot's position.
                    vpos = this.pos - shot.pos;
                    vpos.Normalize();
                    vpos /= 25.0f;
                }

                vpos.Y = 0.12f;
                animationPlayer.Jump(Anm[(int)ENEMY_ANM.DAMAGE_BIG]);
                MyGame.PlaySE1("naguru");
                ParticleManage.AddExplosion(new Vector3(this.pos.X, shot.pos.Y, this.pos.Z));
            }
            else if (shot.shot_type == Shot.SHOT_TYPE.SMALL)
            {
                if (state != ENEMY_STATE.DAMAGE_FUTTOBI)
                {
                    state = ENEMY_STATE.DAMAGE_SMALL;
                    animationPlayer.Jump(Anm[(int)ENEMY_ANM.DAMAGE_SMALL]);
                }
                MyGame.PlaySE1("naguru");
                ParticleManage.AddExplosion(shot.pos);
            }
        }

        public override void Draw()
        {
            // While a dead enemy plays its recovery animation it is skipped every other two-count
            // interval, which makes it blink.
            if (MyGame.VBlankCnt / 2 % 2 == 0 && life == 0 && state == ENEMY_STATE.DAMAGE_KAIFUKU)
            {
                return;
            }
            Vector3 check_vec = pos - MainGame.Hero.pos;
            //カメラから離れたら処理をしない
            if (check_vec.Length() > 20f) return;
            Quaternion[] bone = animationPlayer.GetSkinRotations();
            Vector3[] traslations = animationPlayer.GetSkinTraslations();

            // Yaw plus 270° undoes the -90° built into TurnToHero for the model's forward axis.
            Matrix WorldMat = Matrix.CreateRotationY(this.rot.Y+MathHelper.ToRadians(270f)) * Matrix.CreateTranslation(new Vector3(this.pos.X, this.pos.Y, this.pos.Z));

            //ビュー行列を作る
            Matrix ViewMatrix = MyGame.view;

            foreach (ModelMesh meshes in model.Meshes)
            {
                
                // Every effect of every mesh is switched to the skinned technique and given bones,
                // transforms, lighting, textures and all three shadow maps each frame before the
                // mesh draws.
                foreach (Effect effect in meshes.Effects)
                {
                    Vector3 interest = MainGame.Hero.pos;
                    effect.CurrentTechnique = effect.Techniques["SkinnedModelTechnique"];

                    effect.Parameters["Interest"].SetValue(interest);
                    effect.Parameters["BoneRotations"].SetValue(bone);
                    effect.Parameters["BoneTranslations"].SetValue(traslations);
                    effect.Parameters["World"].SetValue(WorldMat);
                    effect.Parameters["View"].SetValue(ViewMatrix);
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
                meshes.Draw();
            }

        }

        /// <summary>
        /// Renders into a shadow map: mode picks which ShadowProjections entry to use, paired with
        /// the shared ShadowView.
        /// </summary>
        public override void DrawShadow(int mode)
        {
            Vector3 check_vec = pos - MainGame.Hero.pos;
            //カメラから離れたら処理をしない
            if (check_vec.Length() > 20f) return;
            Quaternion[] bone = animationPlayer.GetSkinRotations();
            Vector3[] traslations = animationPlayer.GetSkinTraslations();

            // The shadow and depth passes insert the up_dir rotation between the yaw and the
            // translation.
            Matrix WorldMat = Matrix.CreateRotationY(this.rot.Y + MathHelper.ToRadians(270f)) * Matrix.CreateFromQuaternion(up_dir) * Matrix.CreateTranslation(new Vector3(this.pos.X, this.pos.Y, this.pos.Z));

            foreach (ModelMesh meshes in model.Meshes)
            {

                foreach (Effect effect in meshes.Effects)
                {
                    effect.CurrentTechnique = effect.Techniques["SkinnedModelDepthTechnique"];
                    
                    effect.Parameters["BoneRotations"].SetValue(bone);
                    effect.Parameters["BoneTranslations"].SetValue(traslations);
                    effect.Parameters["World"].SetValue(WorldMat);
                    effect.Parameters["View"].SetValue(MyGame.ShadowView);
                    effect.Parameters["Projection"].SetValue(MyGame.ShadowProjections[mode]);

                }
                meshes.Draw();
            }
        }

        /// <summary>
        /// Depth-only pass using the depth technique but with the main camera's view and
        /// projection.
        /// </summary>
        public override void DrawDepth()
        {
            Vector3 check_vec = pos - MainGame.Hero.pos;
            //カメラから離れたら処理をしない
            if (check_vec.Length() > 20f) return;
            Quaternion[] bone = animationPlayer.GetSkinRotations();
            Vector3[] traslations = animationPlayer.GetSkinTraslations();

            Matrix WorldMat = Matrix.CreateRotationY(this.rot.Y + MathHelper.ToRadians(270f)) * Matrix.CreateFromQuaternion(up_dir) * Matrix.CreateTranslation(new Vector3(this.pos.X, this.pos.Y, this.pos.Z));

            //ビュー行列を作る
            Matrix ViewMatrix = MyGame.view;

            foreach (ModelMesh meshes in model.Meshes)
            {

                foreach (Effect effect in meshes.Effects)
                {
                    effect.CurrentTechnique = effect.Techniques["SkinnedModelDepthTechnique"];
                    
                    effect.Parameters["BoneRotations"].SetValue(bone);
                    effect.Parameters["BoneTranslations"].SetValue(traslations);
                    effect.Parameters["World"].SetValue(WorldMat);
                    effect.Parameters["View"].SetValue(ViewMatrix);
                    effect.Parameters["Projection"].SetValue(MyGame.projection);

                    effect.Parameters["LightPosition"].SetValue(MyGame.lightPosition);
                }
                meshes.Draw();
            }
        }

    }
}
