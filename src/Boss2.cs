/*
 * Drives a boss enemy that stays inactive until fewer than four enemies remain, then drops onto
 * the map, circles and approaches the hero, throws punch and kick shots, reacts to hits and, at
 * zero life, adds score and may clear the stage. Update runs a state machine over ENEMY_STATE and
 * picks animation ranges from the Anm table by Boss2_ANM index. GetDamage moves the boss into the
 * damage states and feeds the shared boss meter through SetMeter. Draw, DrawShadow and DrawDepth
 * skin the same model with the current pose for the colour, shadow-map and depth passes. The
 * active_flag gate is checked by Update, GetDamage and all three draw methods, so nothing is drawn
 * or hurt before activation.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SkinnedModel;
#endregion

namespace Gauntlet
{
    #region Boss2
    internal class Boss2 : Enemy
    {
        private bool active_flag;
        /// <summary>
        /// Animation ranges indexed by Boss2_ANM values, so the order of entries must follow the
        /// enum: WALK is 8 and selects the ninth entry, PUNCH and PUNCH_LEFT are 2 and 3. The table
        /// holds 14 entries against the enum's 13 values.
        /// </summary>
        private ANMTBL[] Anm = new ANMTBL[] 
        { 
            new ANMTBL(  1, 40,1),
            new ANMTBL( 40, 60,-1),
	        new ANMTBL( 80, 89,-1),
	        new ANMTBL( 89, 99,-1),
	        new ANMTBL( 99,139,-1),
	        new ANMTBL(139,159,-1),
	        new ANMTBL(159,201,-1),
	        new ANMTBL(201,221,-1),
	        new ANMTBL(221,254,221),
            new ANMTBL(  1, 40,-1),
	        new ANMTBL(254,274,-1),
            new ANMTBL(327,349,-1),
            new ANMTBL(132,150,-1),
            new ANMTBL(153,158,-1),
        };

        /// <summary>
        /// Normal and specular maps are loaded for each instance as it is constructed and bound to
        /// every effect in Draw.
        /// </summary>
        private Texture normal_tex = Program.game.Content.Load<Texture>("texture\\Boss0_NRM");
        private Texture spec_tex = Program.game.Content.Load<Texture>("texture\\Boss0_SPEC");

        /// <summary>
        /// The model must carry SkinningData with a clip named "Take 001", or construction throws;
        /// the clip starts on the walk range.
        /// </summary>
        public Boss2(string name, Vector3 pos,int id)
            : base(pos,0, "fbx\\boss2")
        {
            this.id = id;
            SkinningData skinningData = model.Tag as SkinningData;
            if (skinningData == null)
                throw new InvalidOperationException
                    ("This model does not contain a SkinningData tag.");

            animationPlayer = new AnimationPlayer(skinningData, true);

            AnimationClip clip = skinningData.AnimationClips["Take 001"];

            animationPlayer.StartClip(clip);		//アニメーションファイルを再生開始

            animationPlayer.FirstJump(Anm[(int)Boss2_ANM.WALK]);
            state = ENEMY_STATE.WALK;
            // Life scales with the stage: stage 3 gives 1500 + 3*150 = 1950, and max_life keeps
            // that value for the meter.
            life = 1500+MainGame.stage_num*150;
            max_life = life;
            type = FIGURE_TYPE.ENEMY;

            active_flag = false;


            // The boss is lifted 10 units with no vertical speed and put in JUMP, replacing the
            // WALK state set above, so once active it falls at 0.005 per update of gravity: over
            // ground at its start height that takes about 63 updates, since 0.005*63*64/2 = 10.08.
            this.pos.Y += 10.0f;
            vpos.Y = 0;
            this.state = ENEMY_STATE.JUMP;
            boss_flag = true;
            this.name =name;
        }


        //歩き
        private void Walk()
        {
            // Aims at a point 0.7 units from the hero, offset by an angle of id*10 degrees so
            // different ids aim at different points: id 0 aims 0.7 along +Z from the hero, id 9
            // aims 0.7 along -X.
            Vector3 dir = new Vector3(0,0,0);
            Vector3 target = new Vector3(0,0,0);
            Vector3 oldpos = pos;

            //主人公へ
            target.X = MainGame.Hero.pos.X - (float)Math.Sin(MathHelper.ToRadians(id * 10))*0.7f;
            target.Z = MainGame.Hero.pos.Z + (float)Math.Cos(MathHelper.ToRadians(id * 10))*0.7f;
            dir = target-pos;
            dir.Y = 0;
            // Y is cleared before normalising so the step is horizontal; dividing by 50 makes each
            // step 0.02 units.
            dir.Normalize();
            dir /= 50;
            

             // For one window of 120 counts in every 960, when (VBlankCnt/120)%8 is 7, the step is
             // reversed and the boss backs away.
             if(((MyGame.VBlankCnt/120)%8) >6)
                dir *=-1;

            pos += dir;

            Vector3 n;
            // A step that would change height by more than 0.2 is refused: the boss returns to its
            // old position and snaps to the ground there instead.
            float hight = MapManage.HeightCheck(pos, out n);

            if (Math.Abs(hight - pos.Y) > 0.2f)
            {
                pos = oldpos;
                hight = MapManage.HeightCheck(pos, out n);
                pos.Y = hight;

            }
            else
            {
                pos.Y = hight;
            }


            // Facing is refreshed every walking update, so the shot direction below always points
            // at the hero.
            TurnToHero();

             Vector3 tmp = pos - MainGame.Hero.pos;
            // Punch: only within 2.0 units of the hero and with a 9 in 1000 chance per update. The
            // small shot starts 0.7 up and 0.3 ahead, then keeps a thousandth of that offset as
            // velocity, 0.0003 per update, for an age of 2.
            if ((hight + 0.1f > pos.Y) && MyGame.rand.Next(1000) < 9 && ( tmp.Length() < 2.0f))
            {
                ShotManage.shot.pos = pos + new Vector3(0.0f, 0.7f, 0.0f);
                ShotManage.shot.shot_type = Shot.SHOT_TYPE.SMALL;
                ShotManage.shot.shot_owner = Shot.SHOT_OWNER.ENEMY;
                ShotManage.shot.rot.Y = rot.Y;
                ShotManage.shot.delay = 0;
                ShotManage.shot.age = 2;

                Vector3 vector = new Vector3(0, 0, 0.3f);
                // rot.Y - 90 degrees equals the angle of the hero-to-boss vector minus 180
                // degrees, so rotating +Z by it points from the boss toward the hero.
                vector = Vector3.Transform(vector, Matrix.CreateRotationY(rot.Y - MathHelper.ToRadians(90)));
                ShotManage.shot.vpos = vector;
                ShotManage.shot.pos += ShotManage.shot.vpos;
                ShotManage.shot.vpos /= 1000.0f;

                ShotManage.shot.length = 0.5f;
                ShotManage.shot.power = 5;

                ShotManage.Add(ref ShotManage.shot);

                // punch_rl is toggled with XOR, so while it holds 0 or 1 consecutive punches
                // alternate between the PUNCH and PUNCH_LEFT ranges; returning ends this walk
                // update and Update then waits in PUNCH for the animation to finish.
                animationPlayer.Jump(Anm[(int)Boss2_ANM.PUNCH + punch_rl]);
                state = ENEMY_STATE.PUNCH;
                punch_rl ^= 1;
                return;
            }

            // Kick: reached only when the punch roll failed, with its own 3 in 1000 roll under the
            // same distance rule. The big shot starts 0.2 up and 0.3 ahead, keeps a tenth of that
            // offset as velocity (0.03 per update), and has delay 15, age 17, reach 1.5 and power
            // 10.
            if ((hight + 0.1f > pos.Y) && MyGame.rand.Next(1000) < 3 && (tmp.Length() < 2.0f))
            {
                ShotManage.shot.pos = pos + new Vector3(0.0f, 0.2f, 0.0f);
                ShotManage.shot.shot_type = Shot.SHOT_TYPE.BIG;
                ShotManage.shot.shot_owner = Shot.SHOT_OWNER.ENEMY;
                ShotManage.shot.delay = 15;
                ShotManage.shot.rot.Y = rot.Y;
                ShotManage.shot.age = 17;

                Vector3 vector = new Vector3(0, 0, 0.3f);
                vector = Vector3.Transform(vector, Matrix.CreateRotationY(rot.Y - MathHelper.ToRadians(90)));
                ShotManage.shot.vpos = vector;
                ShotManage.shot.pos += ShotManage.shot.vpos;
                ShotManage.shot.vpos /= 10.0f;

                ShotManage.shot.length = 1.5f;
                ShotManage.shot.power = 10;

                ShotManage.Add(ref ShotManage.shot);

                animationPlayer.Jump(Anm[(int)Boss2_ANM.KICK]);
                state = ENEMY_STATE.KICK;	//キック中
                return;
            } 
        }

        //主人公へ向く
        private void TurnToHero()
        {
            // The angle comes from the boss-minus-hero vector with -90 degrees added; Walk
            // subtracts 90 more to aim shots and the draw methods add 270 back when building the
            // world matrix.
            Vector3 hypo = pos - MainGame.Hero.pos;
            rot.Y = (float)Math.Atan2(hypo.X, hypo.Z) + MathHelper.ToRadians(-90.0f);
        }

        private bool Punch()
        {
            return false;
        }

        private void Jump()
        {

        }

        public override void Update(GameTime gameTime)
        {
            // While inactive the boss only counts enemies; once fewer than 4 remain it activates
            // and starts the boss music, and that update does nothing else.
            if (active_flag == false)
            {
                int cnt = FigureManage.CountEnemy();

                if (cnt < 4)
                {
                    active_flag = true;
                    MyGame.PlayBGM("boss");
                }
                return;
            }
        
            // The animation advances on every active update, including outside MAIN_GAME.
            animationPlayer.Update(gameTime.ElapsedGameTime, true);
            float hight;
            Vector3 n;
            // Outside MAIN_GAME the boss only keeps to the ground and faces the hero; the state
            // machine below does not run.
            if (MainGame.state != MainGame.MAINGAME_STATE.MAIN_GAME)
            {

                pos.Y = MapManage.HeightCheck(pos, out n);
                TurnToHero();
                return;

            }
            switch (state)
            {
                case ENEMY_STATE.WALK:
                    Walk();
                    break;

                case ENEMY_STATE.PUNCH:
                    // Punch and kick both return to walking only when their animation range has
                    // finished.
                    if (animationPlayer.IsEnd())
                    {
                        animationPlayer.Jump(Anm[(int)Boss2_ANM.WALK]);
                        state = ENEMY_STATE.WALK;
                    }
                    break;

                case ENEMY_STATE.KICK:
                    if (animationPlayer.IsEnd())
                    {
                        animationPlayer.Jump(Anm[(int)Boss2_ANM.WALK]);
                        state = ENEMY_STATE.WALK;
                    }
                    break;

                case ENEMY_STATE.DAMAGE_SMALL:
                    //落ちる
                    vpos.Y -= 0.005f;
                    // A small hit keeps whatever velocity the boss already has, under 0.005
                    // gravity per update and held at ground level, until the small-damage
                    // animation ends.
                    pos += vpos;
                    hight = MapManage.HeightCheck(pos, out n);
                    if (pos.Y < hight)
                        pos.Y = hight;
                    if (animationPlayer.IsEnd())
                    {
                        animationPlayer.Jump(Anm[(int)Boss2_ANM.WALK]);
                        state = ENEMY_STATE.WALK;
                    }
                    break;

                case ENEMY_STATE.DAMAGE_FUTTOBI:
                    //落ちる
                    vpos.Y -= 0.005f;
                    // Knockback starts with vertical speed 0.12 from GetDamage, so the boss rises
                    // for 24 updates (0.12/0.005) before falling.
                    pos += vpos;

                    hight = MapManage.HeightCheck(pos, out n);
                    int i = 0;
                    // When the ground at the new spot is more than 0.15 above the boss, it is
                    // moved back along the horizontal velocity until the ground is low enough, for
                    // at most 200 steps, so a wall stops the flight.
                    while (hight > pos.Y + 0.15f)
                    {
                        pos.X-= vpos.X;
                        pos.Z-= vpos.Z;
                        hight = MapManage.HeightCheck(pos, out n);
                        i++;
                        if (i == 200)
                            break;

                    }
                    // Touching the ground ends the flight and starts the getting-up range.
                    if (pos.Y < hight)
                    {
                        pos.Y = hight;
                        animationPlayer.Jump(Anm[(int)Boss2_ANM.DAMAGE_KAIFUKU]);
                        state = ENEMY_STATE.DAMAGE_KAIFUKU;
                    }
                    break;

                case ENEMY_STATE.DAMAGE_KAIFUKU:
                    // Velocity is cleared while getting up so no leftover knockback carries into
                    // walking.
                    vpos = new Vector3(0, 0, 0);
                    if (animationPlayer.IsEnd())
                    {
                        // At zero life the end of getting up is the death: 1350 score, removal
                        // from EnemyList, the delete flag and one fewer boss on the map; when the
                        // count reaches 0 StageClear is called.
                        if (life > 0)
                        {
                            animationPlayer.Jump(Anm[(int)Boss2_ANM.WALK]);
                            state = ENEMY_STATE.WALK; //歩き中
                        }
                        else
                        {
                            MainGame.score += 1350;
                            MainGame.EnemyList.Remove(this);
                            delete_flag = true;
                            MapManage.boss_num--;
                            if (MapManage.boss_num == 0)
                                MainGame.StageClear();
                        }
                    }
                    break;

                case ENEMY_STATE.JUMP:
                    vpos.Y -=0.005f;
                    pos +=vpos;

                    hight = MapManage.HeightCheck(pos, out n);
                    // Lands once it is below ground while moving downward, then resumes the walk
                    // animation.
                    if ((pos.Y - hight < 0)&&(vpos.Y <0))
                    {
                        pos.Y = hight;
                        state =  ENEMY_STATE.WALK;	//歩き中
                        animationPlayer.Jump(Anm[(int)Boss2_ANM.WALK]);		//アニメーションを再開
                    }
                    break;

                case ENEMY_STATE.SPECIAL:
                    break;

                case ENEMY_STATE.JUMP_KICK:
                    break;

                case ENEMY_STATE.CROUCH:
                    break;

            }
         }



        public override void GetDamage(Shot shot)
        {
            // Hits are ignored before activation, while grabbed, during knockback and once life is
            // 0, so a dying boss takes no further damage.
            if (active_flag == false)
                return;

            if (state == ENEMY_STATE.TSUKAMARE)
                return;

            if (state == ENEMY_STATE.DAMAGE_FUTTOBI)
                return;

            if (life == 0)
                return;

            rot.Y =  MainGame.Hero.rot.Y+ MathHelper.ToRadians(180);

            
            //ダメージをうける
            int old = life;
            // Life is clamped at 0: life 3 hit with power 10 gives 0, and the meter receives both
            // the new and the old value.
            life -= shot.power;
            if (life < 0)
                life = 0;
            SetMeter(life, old);

            TurnToHero();

            // Big and special shots, and any hit that brings life to 0, cause knockback; a lethal
            // small shot therefore still sends the boss flying, which leads through landing and
            // getting up to the death path in Update.
            if ((shot.shot_type == Shot.SHOT_TYPE.BIG) ||
                (shot.shot_type == Shot.SHOT_TYPE.SPECIAL) ||
                life == 0)
            {
                //大きな被ダメ
                state = ENEMY_STATE.DAMAGE_FUTTOBI;
                // Knockback takes the shot's own velocity, except that special shots push straight
                // away from the shot's position; that unit vector divided by 25 gives at most 0.04
                // horizontally, since its Y part is replaced by 0.12.
                vpos = shot.vpos;
                if (shot.shot_type == Shot.SHOT_TYPE.SPECIAL)
                {
                    vpos = pos - shot.pos;
                    vpos.Normalize();
                    vpos /= 25.0f;
                }
                vpos.Y = 0.12f;
                animationPlayer.Jump(Anm[(int)Boss2_ANM.DAMAGE_BIG]);		//アニメーションを再開
                MyGame.PlaySE1("naguru");

                // The explosion is placed at the boss's X and Z but at the shot's height.
                ParticleManage.AddExplosion(new Vector3(pos.X, shot.pos.Y, pos.Z));

              

            }
            else if (shot.shot_type == Shot.SHOT_TYPE.SMALL)
            {
                //小の被ダメ
                if (state != ENEMY_STATE.DAMAGE_FUTTOBI)
                {
                    state = ENEMY_STATE.DAMAGE_SMALL;
                    animationPlayer.Jump(Anm[(int)Boss2_ANM.DAMAGE_SMALL]);		//アニメーションを再開
                }
                MyGame.PlaySE1("naguru");
                ParticleManage.AddExplosion(shot.pos);
            }
        }
        /// <summary>
        /// Points the shared enemy meter at this boss on each hit, with its name, face texture, max
        /// life and both life values, and a display_time of 3*60 = 180.
        /// </summary>
        public override void SetMeter(int life, int old_life)
        {
            MainGame.enemy_meter.name = name;
            MainGame.enemy_meter.face_tex = Program.game.Content.Load<Texture2D>("texture\\bossface2");
            MainGame.enemy_meter.meter_max = max_life;
            MainGame.enemy_meter.meter_length = life;
            MainGame.enemy_meter.meter_length_old = old_life;
            MainGame.enemy_meter.display_time = 3 * 60;
        }

        public override void Draw()
        {
            if (active_flag == false)
                return;
            // While dead and getting up, the boss is skipped whenever (VBlankCnt/2)%2 is 0, so it
            // is hidden for 2 counts and shown for 2, making it blink before removal.
            if ((MyGame.VBlankCnt / 2) % 2 == 0 && life == 0 && state == ENEMY_STATE.DAMAGE_KAIFUKU)
                return;
            // The pose arrays from the animation player drive skinning; every effect of every mesh
            // then gets lighting, normal, specular and IBL maps plus all three shadow maps and
            // projections.
            Quaternion[] quaternions = animationPlayer.GetSkinRotations();
            Vector3[] translations = animationPlayer.GetSkinTraslations();

            // Adding 270 degrees to the TurnToHero angle, which already has -90 in it, rotates the
            // model by the angle of the boss-minus-hero vector plus 180 degrees.
            Matrix world = Matrix.CreateRotationY(rot.Y + MathHelper.ToRadians(270)) *
                Matrix.CreateTranslation(new Vector3(pos.X, pos.Y, pos.Z));

            Matrix view = MyGame.view;
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    Vector3 tmp = MainGame.Hero.pos;
                    effect.CurrentTechnique = effect.Techniques["SkinnedModelTechnique"];
                    effect.Parameters["Interest"].SetValue(tmp);
                    effect.Parameters["BoneRotations"].SetValue(quaternions);
                    effect.Parameters["BoneTranslations"].SetValue(translations);
                    effect.Parameters["World"].SetValue(world);
                    effect.Parameters["View"].SetValue(view);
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
        /// Renders depth into the shadow map chosen by mode, using the shadow view and the matching
        /// ShadowProjections entry; unlike Draw, the world matrix also applies the up_dir rotation.
        /// </summary>
        public override void DrawShadow(int mode)
        {
            if (active_flag == false)
                return;

            Quaternion[] quaternions = animationPlayer.GetSkinRotations();
            Vector3[] translations = animationPlayer.GetSkinTraslations();

            Matrix world = Matrix.CreateRotationY(rot.Y + MathHelper.ToRadians(270)) *
                Matrix.CreateFromQuaternion(up_dir) *
                Matrix.CreateTranslation(new Vector3(pos.X, pos.Y, pos.Z));
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    effect.CurrentTechnique = effect.Techniques["SkinnedModelDepthTechnique"];
                    effect.Parameters["BoneRotations"].SetValue(quaternions);
                    effect.Parameters["BoneTranslations"].SetValue(translations);
                    effect.Parameters["World"].SetValue(world);
                    effect.Parameters["View"].SetValue(MyGame.ShadowView);
                    effect.Parameters["Projection"].SetValue(MyGame.ShadowProjections[mode]);

                }
                mesh.Draw();
            }
        }
        /// <summary>
        /// Uses the same depth technique as DrawShadow but from the main camera view and
        /// projection, and also sets the light position.
        /// </summary>
        public override void DrawDepth()
        {
            if (active_flag == false)
                return;
            Quaternion[] quaternions = animationPlayer.GetSkinRotations();
            Vector3[] translations = animationPlayer.GetSkinTraslations();

            Matrix world = Matrix.CreateRotationY(rot.Y + MathHelper.ToRadians(270)) *
                Matrix.CreateFromQuaternion(up_dir) *
                Matrix.CreateTranslation(new Vector3(pos.X, pos.Y, pos.Z));

            Matrix view = MyGame.view;
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    effect.CurrentTechnique = effect.Techniques["SkinnedModelDepthTechnique"];
                    effect.Parameters["BoneRotations"].SetValue(quaternions);
                    effect.Parameters["BoneTranslations"].SetValue(translations);
                    effect.Parameters["World"].SetValue(world);
                    effect.Parameters["View"].SetValue(view);
                    effect.Parameters["Projection"].SetValue(MyGame.projection);
                    effect.Parameters["LightPosition"].SetValue(MyGame.lightPosition);

                  }
                mesh.Draw();
            }
        }
        /// <summary>
        /// Values index Anm directly, so adding or reordering entries changes which animation range
        /// each state plays.
        /// </summary>
        private enum Boss2_ANM
         {
            	DEFAULT = 0,
	            KICK,           //キック               
                PUNCH,          //パンチ0
	            PUNCH_LEFT,     //パンチ1
	            JUMP_KICK,      //ジャンプキック
	            DAMAGE_BIG,     //大ダメージ 
	            DAMAGE_KAIFUKU, //ダメージ後の回復中
	            DAMAGE_SMALL,   //小ダメージ
	            WALK,           //歩行
	            JUMP,		    //飛ぶ
	            SPECIAL,        //必殺技
	            TSUKAMARE,		//掴まれてる
	            CROUCH,		    //しゃがみ中
         }
    }
    #endregion
}
