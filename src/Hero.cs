/*
 * Drives the player-controlled hero. Update runs a state machine over HERO_STATE each frame during
 * the main game, reading the main pad through CController, moving the character over MapManage's
 * height field and switching animation rows of Anm through animationPlayer. Ground movement,
 * jumping and the three ground attacks all start in Walk, which spawns hit volumes by filling the
 * shared ShotManage.shot and handing it to ShotManage.Add. Grabbing ties the hero to one Enemy
 * through tsukami_enemy until a throw or a hit ends it. GetDamage applies incoming shots, and
 * Draw, DrawShadow and DrawDepth render the skinned model for the lit, shadow-map and depth
 * passes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SkinnedModel;


namespace Gauntlet
{
    class Hero : Figure
    {
        /// <summary>
        /// Update switches on the current value every frame. The grab, attack, airborne and damage
        /// states each decide on their own when to return to STOP.
        /// </summary>
        public enum HERO_STATE
        {
            STOP,           //待機
            WALK,           //歩行
            RUN,            //走行
            TSUKAMI_STOP,   //つかみ中
            TSUKAMI_WALK,   //つかみ中
            PUNCH,          //パンチ
            KICK,           //キック
            SPECIAL,        //必殺パンチ
            JUMP,           //ジャンプ
            JUMP_KICK,      //空中キック
            NAGE,           //投げ
            CROUCH,		    //しゃがみガード

            DAMAGE_FUTTOBI, //ふっとび
            DAMAGE_SMALL,   //ダメージ小
            DAMAGE_KAIFUKU, //起き上がり

            TSUKAMARE,      //つかまれ


        }
        /// <summary>
        /// Public and read by the per-frame switch in Update. Each transition in this class also
        /// jumps animationPlayer to a matching Anm row, so state and animation change together.
        /// </summary>
        public HERO_STATE state;

        //アニメテーブル
        private enum HERO_ANM
        {
            /// <summary>
            /// Each member's int value is the row of Anm passed to animationPlayer.Jump, so members
            /// and table rows must stay in the same order. PUNCH and PUNCH_LEFT must also stay
            /// adjacent, because Walk selects PUNCH + punch_rl.
            /// </summary>
            DEFAULT,        //歩行
            KICK,           //キック
            RUN,            //走行
            PUNCH,          //パンチ
            PUNCH_LEFT,     //左パンチ
            JUMP_KICK,      //空中キック
            DAMAGE_BIG,     //ダメージ大
            DAMAGE_KAIFUKU, //ダメージ起き上がり
            DAMAGE_SMALL,   //ダメージ小
            WALK,           //歩行
            SPECIAL,        //必殺パンチ
            JUMP,           //ジャンプ
            TSUKAMI_WALK,   //つかみ中
            TSUKAMI_STOP,   //つかみ移動停止中状態
            TSUKAMARE,      //つかまれ
            NAGE,           //投げ
            CROUCH,			//しゃがみ

        };

        /// <summary>
        /// Counts down by one per Update during the main game. While above zero, GetDamage ignores
        /// hits and Draw skips every other frame to make the model blink.
        /// </summary>
        private int muteki_time;   //無敵時間

        /// <summary>
        /// Holds only 0 or 1. It is XOR-toggled after each punch, so successive punches alternate
        /// between the PUNCH and PUNCH_LEFT rows.
        /// </summary>
        private int punch_rl;   //右手or左手

        /// <summary>
        /// Non-null only while the hero is in a TSUKAMI state. TsukamiCheck sets it together with
        /// that state; Nage clears it on a throw, and EnemyRelease clears it when GetDamage changes
        /// the state.
        /// </summary>
        private Enemy tsukami_enemy;    //つかんでる敵

        //アニメータボーンテーブル
        SkinnedModel.ANMTBL[] Anm = new SkinnedModel.ANMTBL[] {
            new SkinnedModel.ANMTBL( 1.0f ,40.0f ,1.0f ),     
            new SkinnedModel.ANMTBL( 40.0f ,50.0f ,-1.0f),      
            new SkinnedModel.ANMTBL( 50.0f ,70.0f,50.0f ),        
            new SkinnedModel.ANMTBL( 80.0f ,89.0f,-1.0f ),       
            new SkinnedModel.ANMTBL( 89.0f ,99.0f ,-1.0f),       
            new SkinnedModel.ANMTBL( 99.0f,112.0f,-1.0f ),       
            new SkinnedModel.ANMTBL(139.0f,159.0f,-1.0f ),           
            new SkinnedModel.ANMTBL(159.0f,201.0f,-1.0f ),        
            new SkinnedModel.ANMTBL(201.0f,221.0f,-1.0f),        
            new SkinnedModel.ANMTBL(221.0f,254.0f,221.0f ),         
            new SkinnedModel.ANMTBL(254.0f,274.0f,-1.0f ),           
            new SkinnedModel.ANMTBL(274.0f,284.0f,-1.0f),        
            new SkinnedModel.ANMTBL(284.0f,305.0f,284.0f ),        
            new SkinnedModel.ANMTBL(305.0f,327.0f,-1.0f),        
            new SkinnedModel.ANMTBL(327.0f,349.0f,-1.0f),        
            new SkinnedModel.ANMTBL(349.0f,360.0f,-1.0f),        
            new SkinnedModel.ANMTBL(132.0f,150.0f,-1.0f ),          
            new SkinnedModel.ANMTBL(153.0f,158.0f,-1.0f),           
        };

        //インスタンス化
        Texture normal_tex = Program.game.Content.Load<Texture>("texture\\hero1_nm");
        /// <summary>
        /// Both textures are loaded by field initializers, so Program.game.Content must already be
        /// usable whenever a Hero is constructed. Draw binds them as NormalMap and SpecMap.
        /// </summary>
        Texture spec_tex = Program.game.Content.Load<Texture>("texture\\hero_spec");

        Model sword_model;

        static int bone_no;
        //コンストラクタ
        public Hero(Vector3 pos)
            : base("fbx\\hero", pos, 0)
        {


            // The skeleton and its clips come from the model's Tag. A model without SkinningData
            // stops construction at this point, before any state is set.
            SkinnedModel.SkinningData skinningData = model.Tag as SkinningData;
            if (skinningData == null)
                throw new System.InvalidOperationException
                    ("This model does not contain a SkinningData tag.");

            // Create an animation player, and start decoding an animation clip.
            animationPlayer = new AnimationPlayer(skinningData, true);


            // The whole animation set lives in one clip. The Anm rows select spans inside it, and
            // FirstJump places playback on the DEFAULT row.
            AnimationClip clip = skinningData.AnimationClips["Take 001"];

            animationPlayer.StartClip(clip);
            animationPlayer.FirstJump(Anm[(int)HERO_ANM.DEFAULT]);

            sword_model = Program.game.Content.Load<Model>("fbx\\taru_nm");

            // The starting facing uses the same convention as Walk, where rot.Y = -atan2(x, z) -
            // 90°.
            rot.Y = MathHelper.ToRadians(-90);

            state = HERO_STATE.STOP;
            life = 300;

            //キャラクタータイプ：主人公
            type = FIGURE_TYPE.HERO;
        }

        //歩行移動
        void Walk(GameTime gameTime)
        {
            // Runs every frame in STOP, WALK, RUN and both TSUKAMI states. In order, it picks the
            // locomotion animation, moves relative to the camera, resolves ground height, and then
            // may start a jump (returning early) or one ground attack. An attack or jump it starts
            // changes state, so the caller's next-frame switch hands control to that state's case.
            Vector3 vel = new Vector3();
            Vector3 convel= new Vector3();
            Vector2 dir = new Vector2(0, 0);
            dir.X = CController.key[CController.mainpad].Analog[(int)CTRL_ANALOG.LX];
            dir.Y = CController.key[CController.mainpad].Analog[(int)CTRL_ANALOG.LY];

            //ダッシュボタン
            float speed = 1;
            // Bit 64 of Button is a held (not edge) test. It raises the stick magnitude by 30%
            // except while grabbing, which keeps a carrying hero at walking speed.
            if ((CController.key[CController.mainpad].Button & 64)!=0 &&
                state != HERO_STATE.TSUKAMI_STOP && state != HERO_STATE.TSUKAMI_WALK)
            {
                speed = 1.3f;
            }

            dir = dir * speed;

            // f is the speed-scaled stick length, measured before dir is normalized below.
            // Transitions use 0.5 as the threshold; at exactly 0.5 the hero neither starts nor
            // stops moving.
            float f = dir.Length();

            //アニメーション切り替え状態遷移
            if ((state == HERO_STATE.STOP ||
                state == HERO_STATE.TSUKAMI_STOP) && f > 0.5f)
            {
                // Starting from rest picks RUN if the button is held and not grabbing,
                // TSUKAMI_WALK if grabbing, and WALK otherwise. The later branches only switch
                // between walk, run and stop once already moving.
                if ((CController.key[CController.mainpad].Button & 64) != 0 &&
                state != HERO_STATE.TSUKAMI_STOP && state != HERO_STATE.TSUKAMI_WALK)
                {
                    animationPlayer.Jump(Anm[(int)HERO_ANM.RUN]);
                    state = HERO_STATE.RUN;
                }
                else if (state == HERO_STATE.TSUKAMI_STOP)
                {
                    animationPlayer.Jump(Anm[(int)HERO_ANM.TSUKAMI_WALK]);
                    state = HERO_STATE.TSUKAMI_WALK;
                }
                else
                {
                    animationPlayer.Jump(Anm[(int)HERO_ANM.WALK]);
                    state = HERO_STATE.WALK;
                }

            }
            else if (state == HERO_STATE.WALK &&
                    (CController.key[CController.mainpad].Button & 64) != 0)
            {
                animationPlayer.Jump(Anm[(int)HERO_ANM.RUN]);
                state = HERO_STATE.RUN;
            }
            else if (state == HERO_STATE.RUN &&
                    (CController.key[CController.mainpad].Button & 64) == 0)
            {
                animationPlayer.Jump(Anm[(int)HERO_ANM.WALK]);
                state = HERO_STATE.WALK;
            }
            else if ((state == HERO_STATE.WALK ||
                state == HERO_STATE.RUN) && f < 0.5f)
            {
                animationPlayer.Jump(Anm[(int)HERO_ANM.DEFAULT]);
                state = HERO_STATE.STOP;

            }
            else if (state == HERO_STATE.TSUKAMI_WALK && f < 0.5f)
            {
                animationPlayer.Jump(Anm[(int)HERO_ANM.TSUKAMI_STOP]);
                state = HERO_STATE.TSUKAMI_STOP;

            }


            //移動
            if (dir.X != 0.0f || dir.Y != 0.0f)
            {
                // Only direction survives normalization; the magnitude comes back through the
                // power curve below. The zero check avoids normalizing a zero vector.
                dir.Normalize();
            }
            // Response curve (2f)^5. A full stick gives f = 1, so 2^5 = 32 and a per-frame step of
            // 32 × 0.0011 ≈ 0.035. Running gives f = 1.3, so 2.6^5 ≈ 118.8 and a step of about
            // 0.131. Half stick gives 1 and a step of 0.0011.
            f = (float)Math.Pow(f * 2, 5);

            vel.X = dir.X * f * 0.00055f*2;
            vel.Y = 0;
            vel.Z = dir.Y * f * 0.00055f*2;

            //カメラアングルにあわせて移動
            convel = Vector3.Transform(vel, Matrix.CreateRotationY(MathHelper.ToRadians(-MyGame.cameraRotation)));
            // X is added and Z subtracted. Every later undo or jump velocity in this method uses
            // the same sign pair, so the pairs must change together.
            pos.X += convel.X;
            pos.Z -= convel.Z;

            //本体の移動制限
            Vector3 hnvec;


            //当たり判定のZ方向
            //制限
            float height=0;
            // Samples the ground height at the already-moved position; the undo below depends on
            // that order.
            for (int i=0; i<1; i++)
            {
                height = MapManage.HeightCheck(pos,out hnvec);
            }

            {

                //歩行不可能な角度
                if (height - pos.Y > 0.2f)
                {
                    // Terrain more than 0.2 above the feet counts as a wall. Only the horizontal
                    // step is reverted, and the hero's height is left unchanged.
                    pos.X -= convel.X;
                    pos.Z += convel.Z;
                }
                else if (height > pos.Y)
                {
                    //歩行可能ならせりあがり
                    pos.Y = height;
                }
                else
                {
                    //ジャンプなどで浮いていて着地してない
                    pos.Y -= 0.1f;
                    // A hero above the ground sinks 0.1 per frame and is clamped so it never ends
                    // below the surface.
                    if (pos.Y < height)
                    {
                        pos.Y = height;
                    }
                }

            }


            //ジャンプ
            if ((height + 0.1f > pos.Y) && Jump())
            {
                //ジャンプ時の移動速度
                vpos.X = convel.X;
                // The jump keeps the frame's horizontal step as its per-frame velocity, with Z
                // negated to match the pos.Z subtraction above. Returning here skips turning and
                // attacks for this frame.
                vpos.Z = -convel.Z;
                return;
            }
            else
            {

                //モデルを移動方向に回転
                if (Math.Abs(convel.X) > 0.0f || Math.Abs(convel.Z) > 0.0f)
                {
                    // Makes X nonzero before the facing is computed from the step direction.
                    if (convel.X == 0)
                    {
                        convel.X = 0.000001f;
                    }

                    // Faces the model along the step. For a pure +Z step, atan2 ≈ 0, so rot.Y ≈
                    // -90°, the same value the constructor sets.
                    rot.Y = (float)-Math.Atan2(convel.X, convel.Z) + MathHelper.ToRadians(-90);
                }
            }




            /*
             * 攻撃
             */

            //パンチ
            if ((height + 0.1f > pos.Y) &&
                (CController.key[CController.mainpad].Just & 16384) != 0 &&
                state != HERO_STATE.TSUKAMI_STOP && state != HERO_STATE.TSUKAMI_WALK)
            {
                //パンチ音響
                MyGame.PlaySE0("punch");

                //ショット管理をショット初期化
                ShotManage.shot.pos = pos + new Vector3(0, 0.7f, 0);
                // The shared ShotManage.shot template is filled field by field before Add. Fields
                // not assigned in a branch keep whatever the previous attack wrote.
                ShotManage.shot.shot_type = Shot.SHOT_TYPE.SMALL;
                ShotManage.shot.shot_owner = Shot.SHOT_OWNER.HERO;
                ShotManage.shot.delay = 0;
                ShotManage.shot.age = 2;

                //リモートベクトル初期化
                Vector3 v = new Vector3(0, 0, 0.3f);
                // Turns a 0.3 forward offset into world space using the facing minus 90°, which
                // places the hit volume in front of the hero.
                v = Vector3.Transform(v, Matrix.CreateRotationY(rot.Y - MathHelper.ToRadians(90)));
                ShotManage.shot.vpos = v;

                ShotManage.shot.pos += ShotManage.shot.vpos;
                // After adding the offset to the position, dividing by 1000 leaves the punch
                // nearly stationary, with a drift of 0.0003 per step.
                ShotManage.shot.vpos = ShotManage.shot.vpos / 1000;

             
                ShotManage.shot.length = 0.05f*10;
                ShotManage.shot.power = 40;
                ShotManage.Add(ref ShotManage.shot);
                // Picks row PUNCH (3) or PUNCH_LEFT (4) depending on punch_rl.
                animationPlayer.Jump(Anm[(int)HERO_ANM.PUNCH + punch_rl]);
                state = HERO_STATE.PUNCH;
                //左右パンチを互い違いにする
                punch_rl = punch_rl ^ 1;

            }
            else if ((height + 0.1f > pos.Y) &&
                (CController.key[CController.mainpad].Just & 32768) != 0 &&
                state != HERO_STATE.TSUKAMI_STOP && state != HERO_STATE.TSUKAMI_WALK)
            {

                //キック音響
                MyGame.PlaySE0("punch");

                //ショット管理をショット初期化攻撃判定を出す
                ShotManage.shot.pos = pos + new Vector3(0, 0.2f, 0);
                ShotManage.shot.shot_type = Shot.SHOT_TYPE.BIG;
                ShotManage.shot.shot_owner = Shot.SHOT_OWNER.HERO;
                // The kick is the only ground attack with a nonzero delay. Together with vpos/10
                // below (0.03 per step) and BIG type, it is what differs from the punch, besides
                // power.
                ShotManage.shot.delay = 15;
                ShotManage.shot.age = 17;

                //リモートベクトル初期化
                Vector3 v = new Vector3(0, 0, 0.3f);
                v = Vector3.Transform(v, Matrix.CreateRotationY(rot.Y - MathHelper.ToRadians(90)));
                ShotManage.shot.vpos = v;

                ShotManage.shot.pos += ShotManage.shot.vpos;
                ShotManage.shot.vpos = ShotManage.shot.vpos / 10;

                ShotManage.shot.length = 0.05f*10;
                ShotManage.shot.power = 75;
                ShotManage.Add(ref ShotManage.shot);
                animationPlayer.Jump(Anm[(int)HERO_ANM.KICK]);
                state = HERO_STATE.KICK;

            }
            else if ((height + 0.1f > pos.Y) &&
                (CController.key[CController.mainpad].Just & 8192) != 0 &&
                life>26 &&
                state != HERO_STATE.TSUKAMI_STOP && state != HERO_STATE.TSUKAMI_WALK)
            {
                //必殺技では体力消費する
                life -= 25;
                // The cost is paid up front. The life > 26 guard means the lowest life left after
                // using it is 2 (27 − 25), so the special can never reach zero life.
                MainGame.hero_meter.SetLife(this);

                //必殺パンチ音響
                MyGame.PlaySE0("special");

                //ショット管理をショット初期化
                ShotManage.shot.pos = pos + new Vector3(0, 0.5f, 0);
                ShotManage.shot.shot_type = Shot.SHOT_TYPE.SPECIAL;
                ShotManage.shot.shot_owner = Shot.SHOT_OWNER.HERO;
                ShotManage.shot.delay = 0;
                ShotManage.shot.age = 2;

                //リモートベクトル初期化
                Vector3 v = new Vector3(0, 0, 0.3f);
                v = Vector3.Transform(v, Matrix.CreateRotationY(rot.Y - MathHelper.ToRadians(90)));
                ShotManage.shot.vpos = v;

                // Unlike punch and kick, the position gets no forward offset here. The volume
                // starts at the hero and moves at 0.06 per step, with three times the punch
                // length.
                ShotManage.shot.vpos = ShotManage.shot.vpos / 5;

                //必殺技では弾の長さを3倍にしてある
                ShotManage.shot.length = 0.05f * 30;
                ShotManage.shot.power = 125;
                ShotManage.Add(ref ShotManage.shot);
                animationPlayer.Jump(Anm[(int)HERO_ANM.SPECIAL]);
                state = HERO_STATE.SPECIAL;

            }
        }

        //ジャンプの関数
        bool Jump()
        {
            // Edge-triggered on bit 4096 of Just and blocked while grabbing. Walk calls it only
            // when the hero is within 0.1 of the ground.
            if ((CController.key[CController.mainpad].Just & 4096) != 0 && 
                state != HERO_STATE.TSUKAMI_STOP && state != HERO_STATE.TSUKAMI_WALK)
            {
                //ジャンプ音響
                MyGame.PlaySE1("jump");

                //ジャンプ
                animationPlayer.Jump(Anm[(int)HERO_ANM.JUMP]);
                // Gravity in the JUMP case removes 0.005 per frame before moving. The hero
                // therefore rises for 23 frames and peaks about 1.38 above the take-off point (23
                // × 0.12 − 0.005 × 276).
                vpos.Y = 0.12f;
                state = HERO_STATE.JUMP;
                return true;
            }
            return false;
        }



        //投げ
        void Nage()
        {
            //投げ状態へ
            if ((CController.key[CController.mainpad].Just & 16384) != 0 ||
                 (CController.key[CController.mainpad].Just & 32768) != 0 ||
                 (CController.key[CController.mainpad].Just & 8192) != 0)
            {
                // Any of the three attack bits throws, and Nage is the only place they act while
                // grabbing, since Walk's attacks exclude the TSUKAMI states. The Enemy is told
                // first, then the link is dropped.
                state = HERO_STATE.NAGE;
                animationPlayer.Jump(Anm[(int)HERO_ANM.NAGE]);
                tsukami_enemy.Nagerare();
                tsukami_enemy = null;

            }
        }

        //つかんでる敵の場所を調整する
        void TsukamiEnemyConst()
        {

            Vector3 v = new Vector3(0, 0, 0);
            // Translation, then rotation, applied to the origin gives a point 0.35 in front of the
            // hero in the same +270° model frame Draw uses. Update calls this after Walk, so the
            // held enemy follows this frame's new position.
            Matrix mat = Matrix.CreateTranslation(new Vector3(0, 0, 0.35f))*Matrix.CreateRotationY(rot.Y + MathHelper.ToRadians(270));
            v = Vector3.Transform(v, mat);

            tsukami_enemy.pos = pos+v;
            // Turns the enemy 180° to face the hero.
            tsukami_enemy.rot = rot + new Vector3(0, MathHelper.ToRadians(180), 0);

        }

        //つかめるか判定
        void TsukamiCheck()
        {
            // Walk may have just started an attack or a jump; that move stands.
            if (state != HERO_STATE.STOP && state != HERO_STATE.WALK && state != HERO_STATE.RUN) return;

            //敵とあたった時は――
            foreach (Figure f in MainGame.EnemyList)
            {
                // Only enemies of ENEMY type in WALK state can be grabbed, within a horizontal
                // distance under 0.3 (height is ignored). The first match in MainGame.EnemyList
                // wins, and the loop stops there.
                if (f.type == FIGURE_TYPE.ENEMY)
                {
                    Enemy e = (Enemy)f;
                    if (e.state == Enemy.ENEMY_STATE.WALK)
                    {
                        Vector3 d = pos - e.pos;
                        d.Y = 0;
                        if (d.Length() < 0.3f)
                        {
                            state = HERO_STATE.TSUKAMI_STOP;
                            animationPlayer.Jump(Anm[(int)HERO_ANM.TSUKAMI_STOP]);

                            tsukami_enemy = e;
                            // The enemy's state is set directly, and its grabbed animation is
                            // started by the enemy's own method.
                            tsukami_enemy.state = Enemy.ENEMY_STATE.TSUKAMARE;
                            tsukami_enemy.JumpAnimationTsukamare();

                            return;
                        }

                    }
                }
            }

        }


        //更新
        public override void Update(GameTime gameTime)
        {
            //アニメーター更新
            animationPlayer.Update(gameTime.ElapsedGameTime, true);

            //ゲーム中ではない
            if (MainGame.state != MainGame.MAINGAME_STATE.MAIN_GAME)
            {
                // The animation still advances outside the main game. Movement, state logic and
                // the invulnerability countdown are all frozen.
                return;
            }


            Vector3 hpos;
            float height = 0;


            // The position before this frame's move. The airborne cases use it so they only land
            // when the hero was above the ground at the start of the frame.
            Vector3 prepos = pos;
            switch (state)
            {
                //移動停止
                case HERO_STATE.STOP:
                    Walk(gameTime);
                    TsukamiCheck();
                    break;
                //歩行
                case HERO_STATE.WALK:
                    Walk(gameTime);
                    TsukamiCheck();
                    break;
                //走行
                case HERO_STATE.RUN:
                    Walk(gameTime);
                    TsukamiCheck();
                    break;
                //停止中つかみ
                case HERO_STATE.TSUKAMI_STOP:
                    // Walk runs before TsukamiEnemyConst so the enemy is placed at the updated
                    // position. Nage runs last so a throw ends the grab after this frame's move.
                    Walk(gameTime);
                    TsukamiEnemyConst();
                    Nage();
                    break;
                //歩行中つかみ
                case HERO_STATE.TSUKAMI_WALK:
                    Walk(gameTime);
                    TsukamiEnemyConst();
                    Nage();
                    break;
                //投げ
                case HERO_STATE.NAGE:

                    // Action states hold until their animation span ends and then return to STOP
                    // on the DEFAULT row.
                    if (animationPlayer.IsEnd())
                    {
                        animationPlayer.Jump(Anm[(int)HERO_ANM.DEFAULT]);
                        state = HERO_STATE.STOP;

                    }
                    break;
                //パンチ
                case HERO_STATE.PUNCH:
                    if (animationPlayer.IsEnd())
                    {
                        animationPlayer.Jump(Anm[(int)HERO_ANM.DEFAULT]);

                        state = HERO_STATE.STOP;

                    }

                    break;
                //キック
                case HERO_STATE.KICK:
                    if (animationPlayer.IsEnd())
                    {


                        animationPlayer.Jump(Anm[(int)HERO_ANM.DEFAULT]);
                        state = HERO_STATE.STOP;

                    }
                    break;
                //必殺パンチ
                case HERO_STATE.SPECIAL:
                    if (animationPlayer.IsEnd())
                    {

                        animationPlayer.Jump(Anm[(int)HERO_ANM.DEFAULT]);
                        state = HERO_STATE.STOP;

                    }
                    else
                    {
                        // While the special plays, flame particles are spawned each frame at bones
                        // 10 and 20. Each bone's world position is built from its animation
                        // transform, then the +270° facing, then the hero position, applied to the
                        // origin.
                        int[] boneTbl = { 10, 20 };
                        QuatTransform[] qt = animationPlayer.GetWorldTransforms();
                        for (int i = 0; i < 2; i++)
                        {
                            bone_no = boneTbl[i];
                            //主人公の動きでモデルの行列を作り
                            Matrix mat = Matrix.CreateFromQuaternion(qt[bone_no].Rotation) *
                            Matrix.CreateTranslation(qt[bone_no].Translation) *
                            Matrix.CreateRotationY(rot.Y + MathHelper.ToRadians(270)) *
                            Matrix.CreateTranslation(pos);


                            //ベクトルを計算
                            Vector3 v = Vector3.Transform(Vector3.Zero, mat);

                            if (MyGame.VBlankCnt % 1 == 0)
                            {
                                //炎を出す
                                ParticleManage.AddBurn(v);
                            }
                        }
                    }
                    break;
                    //ジャンプ
                case HERO_STATE.JUMP:
                    //ジャンプ時に攻撃すると攻撃状態に移行
                    if ((CController.key[CController.mainpad].Just & 49152) != 0)
                    {
                        //ショット管理をショット初期化
                        animationPlayer.Jump(Anm[(int)HERO_ANM.JUMP_KICK]);

                        state = HERO_STATE.JUMP_KICK;
                        //空中キック判定初期化
                        ShotManage.shot.pos = pos + new Vector3(0, 0.5f, 0);
                        ShotManage.shot.shot_type = Shot.SHOT_TYPE.BIG;
                        ShotManage.shot.shot_owner = Shot.SHOT_OWNER.HERO;
                        ShotManage.shot.age = 2;
                        ShotManage.shot.delay = 0;
                        ShotManage.shot.length = 0.05f*10;
                        //リモートベクトル初期化
                        Vector3 v = new Vector3(0, 0, 0.3f);
                        v = Vector3.Transform(v, Matrix.CreateRotationY(rot.Y - MathHelper.ToRadians(90)));
                        ShotManage.shot.vpos = v;

                        ShotManage.shot.pos += ShotManage.shot.vpos;
                        ShotManage.shot.vpos = ShotManage.shot.vpos / 10;


                        // power is not assigned in this block, so the shot uses whatever value the
                        // shared template last held.
                        ShotManage.Add(ref ShotManage.shot);
                    }


                    //重力
                    vpos.Y -= 0.005f;
                    // The first check catches a hero already below the ground while falling. The
                    // second, after moving, lands the hero if it has come within 0.1 of a surface
                    // it started above. Otherwise, ground above the new position reverts only the
                    // horizontal part, so the hero slides down walls.
                    height = MapManage.HeightCheck(pos, out hpos);

                    //地面に当たる
                    if (pos.Y - height < 0 && vpos.Y < 0)
                    {
                        pos.Y = height;
                        state = HERO_STATE.STOP;
                        animationPlayer.Jump(Anm[(int)HERO_ANM.DEFAULT]);
                    }
                    else
                    {
                        //床より浮いてたらジャンプ継続
                        pos += vpos;
                        height = MapManage.HeightCheck(pos, out hpos);
                        if (pos.Y - height < 0.1f && vpos.Y < 0 && prepos.Y > height)
                        {
                            pos.Y = height;
                            state = HERO_STATE.STOP;
                            animationPlayer.Jump(Anm[(int)HERO_ANM.DEFAULT]);
                        }
                        else if (height > pos.Y)
                        {
                            pos.X -= vpos.X;
                            pos.Z -= vpos.Z;
                        }


                    }
                    break;
                //ジャンプからの空中キック
                case HERO_STATE.JUMP_KICK:

                    // The same gravity and landing rules as JUMP, without any further attack
                    // input.
                    vpos.Y -= 0.005f;
                    height = MapManage.HeightCheck(pos, out hpos);

                    //地面に当たる
                    if (pos.Y - height < 0 && vpos.Y < 0)
                    {
                        pos.Y = height;
                        state = HERO_STATE.STOP;
                        animationPlayer.Jump(Anm[(int)HERO_ANM.DEFAULT]);
                    }
                    else
                    {
                        //床より浮いてたらジャンプ継続
                        pos += vpos;
                        height = MapManage.HeightCheck(pos, out hpos);
                        if (pos.Y - height < 0.1f && vpos.Y < 0 && prepos.Y > height)
                        {
                            pos.Y = height;
                            state = HERO_STATE.STOP;
                            animationPlayer.Jump(Anm[(int)HERO_ANM.DEFAULT]);
                        }
                        else if (height > pos.Y)
                        {
                            pos.X -= vpos.X;
                            pos.Z -= vpos.Z;
                        }


                    }




                    break;
                //しゃがみ
                case HERO_STATE.CROUCH:

                    // Leaves on the release edge (UnJust) of bit 256 into WALK with the DEFAULT
                    // row. Walk then sorts out walk, run or stop on the next frame.
                    if ((CController.key[CController.mainpad].UnJust & 256) != 0)
                    {
                        //しゃがみ解除

                        animationPlayer.Jump(Anm[(int)HERO_ANM.DEFAULT]);

                        state = HERO_STATE.WALK;
                    }


                    break;

                //ダメージ小
                case HERO_STATE.DAMAGE_SMALL:
                    vpos.Y -= 0.005f;
                    // Horizontal motion is cancelled every frame during a small hit, while gravity
                    // still pulls the hero down onto the ground.
                    vpos.X = 0;
                    vpos.Z = 0;
                    pos += vpos;

                    height = MapManage.HeightCheck(pos, out hpos);

                    if (pos.Y < height)
                    {
                        pos.Y = height;
                    }

                    if (animationPlayer.IsEnd())
                    {

                        animationPlayer.Jump(Anm[(int)HERO_ANM.DEFAULT]);
                        state = HERO_STATE.STOP;
                    }

                    break;
                //ダメージ大
                case HERO_STATE.DAMAGE_FUTTOBI:
                    // Launched by GetDamage with the shot's horizontal velocity and 0.12 upward.
                    // Hitting a wall reverts the horizontal part and resamples the height, and
                    // touching down moves to the getting-up state.
                    vpos.Y -= 0.005f;

                    pos += vpos;



                    height = MapManage.HeightCheck(pos, out hpos);

                    //地面にめり込まない
                    if (height > pos.Y)
                    {
                        pos.X -= vpos.X;
                        pos.Z -= vpos.Z;
                        height = MapManage.HeightCheck(pos, out hpos);
                    }

                    if (pos.Y < height)
                    {
                        pos.Y = height;
                        animationPlayer.Jump(Anm[(int)HERO_ANM.DAMAGE_KAIFUKU]);
                        state = HERO_STATE.DAMAGE_KAIFUKU;
                    }


                    break;
                //起き上がり
                case HERO_STATE.DAMAGE_KAIFUKU:
                    // Clears velocity every frame, so a respawn that drops from pos.Y = 5 into
                    // JUMP starts falling from rest.
                    vpos = new Vector3(0, 0, 0);

                    if (animationPlayer.IsEnd())
                    {
                        if (life > 0)
                        {
                            // Surviving grants 90 frames of invulnerability. With zero life, the
                            // hero is instead restored to 300 life and the meter is reinitialized.
                            animationPlayer.Jump(Anm[(int)HERO_ANM.DEFAULT]);
                            state = HERO_STATE.STOP;
                            muteki_time = 90;
                        }
                        else
                        {
                            //死亡後の復活処理
                            animationPlayer.Jump(Anm[(int)HERO_ANM.DEFAULT]);
                            state = HERO_STATE.JUMP;
                            pos.Y = 5;
                            muteki_time = 90;
                            life = 300;
                            MainGame.hero_meter.InitLife(this);


                        }
                    }

                    break;




            }


            //無敵時間減算
            if (muteki_time > 0)
            {
                // Decremented once per main-game Update. For example, 90 gives about 90 frames of
                // blinking invulnerability.
                muteki_time--;
            }
        }

        //つかんでる敵を放すため
        void EnemyRelease()
        {
            //つかんでいないときは何もしない
            if (tsukami_enemy == null)
            {
                return;
            }



            // Returns the held enemy to walking at the hero's own position, so it is not left at
            // the carry offset.
            tsukami_enemy.state = Enemy.ENEMY_STATE.WALK;
            tsukami_enemy.JumpAnimationWalk();
            tsukami_enemy.pos = pos;
            tsukami_enemy = null;
        }

        //パンチ キックダメージチェック
        public override void GetDamage(Shot shot)
        {
            //無敵時間中はダメージを受けない
            if (muteki_time > 0)
            {
                return;
            }

            //必殺技中
            if (state == HERO_STATE.SPECIAL)
            {
                return;
            }
            //ふっとばし中
            if (state == HERO_STATE.DAMAGE_FUTTOBI)
            {
                return;
            }
            //ダメージ回復中
            if (state == HERO_STATE.DAMAGE_KAIFUKU)
            {
                return;
            }
            //死んでてもダメージなし
            if (life == 0)
            {
                return;
            }



            //パンチキックの角度へ攻撃を受ける
            //けいれん防止に180度たしてみた
            rot.Y = shot.rot.Y + MathHelper.ToRadians(180);

            //命中した攻撃で弾に指定されてるダメージ分ダメージを減らす
            life -= shot.power;
            // Life is clamped at zero, so the life == 0 checks here and in Update reliably detect
            // death.
            if (life < 0)
                life = 0; //0以下にはならない

            MainGame.hero_meter.SetLife(this);



            //キックの判定或いは 体力がなくなった
            if ((shot.shot_type == Shot.SHOT_TYPE.BIG || life == 0))
            {
                //ふっとびジャンプ処理
                state = HERO_STATE.DAMAGE_FUTTOBI;
                // A BIG shot or a lethal hit knocks the hero back. A SMALL shot causes a short
                // stagger. A SPECIAL shot that does not kill only lowers life and updates the
                // meter, with no state change.
                vpos = shot.vpos;
                vpos.Y = 0.12f;
                animationPlayer.Jump(Anm[(int)HERO_ANM.DAMAGE_BIG]);
                MyGame.PlaySE1("nagurare");

                //炎出す
                ParticleManage.AddExplosion(shot.pos);

                //つかんでる敵を放す
                EnemyRelease();

            }
            //パンチの命中
            else if (shot.shot_type == Shot.SHOT_TYPE.SMALL)
            {
                //ダメージ状態へ
                state = HERO_STATE.DAMAGE_SMALL;
                animationPlayer.Jump(Anm[(int)HERO_ANM.DAMAGE_SMALL]);
                MyGame.PlaySE1("nagurare");

                //炎出す
                ParticleManage.AddExplosion(shot.pos);

                //つかんでる敵を放す
                EnemyRelease();

            }
        }



        //描画
        public override void Draw()
        {
            //無敵時間 点滅処理
            if (muteki_time > 0 && MyGame.VBlankCnt % 2 == 0)
            {
                // Skips drawing on even VBlankCnt values while invulnerable, which produces the
                // blink.
                return;
            }


            Quaternion[] skinRot = animationPlayer.GetSkinRotations();
            Vector3[] skinTra = animationPlayer.GetSkinTraslations();



            // Uses the +270° offset shared with TsukamiEnemyConst and the SPECIAL bone math, so
            // the offsets must stay in step. Unlike the shadow and depth passes, this world matrix
            // omits up_dir.
            Matrix world = Matrix.CreateRotationY(rot.Y + MathHelper.ToRadians(270)) *
                Matrix.CreateTranslation(new Vector3(pos.X, pos.Y, pos.Z));


            Matrix view = MyGame.view;



            foreach (var mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    //プレイヤーの位置を取る
                    Vector3 interestPos = MainGame.Hero.pos;
                    




                    //マルチテクスチャ利用
                    effect.CurrentTechnique = effect.Techniques["SkinnedModelTechnique"];


                    // Every parameter is set on each effect before mesh.Draw, because the effects
                    // are shared with the other draw passes, which change technique, View and
                    // Projection.
                    effect.Parameters["Interest"].SetValue(interestPos);
                    effect.Parameters["BoneRotations"].SetValue(skinRot);
                    effect.Parameters["BoneTranslations"].SetValue(skinTra);
                    effect.Parameters["World"].SetValue(world);
                    effect.Parameters["View"].SetValue(view);
                    effect.Parameters["Projection"].SetValue(MyGame.projection);
                    effect.Parameters["LightPosition"].SetValue(MyGame.lightPosition);
                    effect.Parameters["NormalMap"].SetValue(normal_tex);
                    effect.Parameters["SpecMap"].SetValue(spec_tex);

                    //シェーダー操作
                    effect.Parameters["IBLMap"].SetValue(MyGame.ibl_tex);
                    effect.Parameters["CameraPosition"].SetValue(MyGame.cameraPos);
                    // Three shadow maps are bound together with three matching projections from
                    // MyGame.ShadowProjections, indices 0 to 2.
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


        //アニメ付きの影表示
        public override void DrawShadow(int mode)
        {
            // Renders depth from the shadow view. mode selects which of MyGame.ShadowProjections
            // is used, so it must be a valid index into that array.
            Quaternion[] skinRot = animationPlayer.GetSkinRotations();
            Vector3[] skinTra = animationPlayer.GetSkinTraslations();



            // Includes the up_dir rotation between facing and translation, matching DrawDepth.
            Matrix world = Matrix.CreateRotationY(rot.Y + MathHelper.ToRadians(270)) * Matrix.CreateFromQuaternion(up_dir) *
                Matrix.CreateTranslation(new Vector3(pos.X, pos.Y, pos.Z));




            foreach (var mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    effect.CurrentTechnique = effect.Techniques["SkinnedModelDepthTechnique"];

                    effect.Parameters["BoneRotations"].SetValue(skinRot);
                    effect.Parameters["BoneTranslations"].SetValue(skinTra);
                    effect.Parameters["World"].SetValue(world);

                    effect.Parameters["View"].SetValue(MyGame.ShadowView);
                    effect.Parameters["Projection"].SetValue(MyGame.ShadowProjections[mode]);



                }
                mesh.Draw();




            }
        }

        //アニメ付き深度バッファ表示
        public override void DrawDepth()
        {
            // Same depth technique as DrawShadow, but rendered with the camera's view and
            // projection, plus LightPosition.
            Quaternion[] skinRot = animationPlayer.GetSkinRotations();
            Vector3[] skinTra = animationPlayer.GetSkinTraslations();

            Matrix world = Matrix.CreateRotationY(rot.Y + MathHelper.ToRadians(270)) * Matrix.CreateFromQuaternion(up_dir) *
                Matrix.CreateTranslation(new Vector3(pos.X, pos.Y, pos.Z));

            Matrix view = MyGame.view;



            foreach (var mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    effect.CurrentTechnique = effect.Techniques["SkinnedModelDepthTechnique"];


                    effect.Parameters["BoneRotations"].SetValue(skinRot);
                    effect.Parameters["BoneTranslations"].SetValue(skinTra);
                    effect.Parameters["World"].SetValue(world);
                    effect.Parameters["View"].SetValue(view);
                    effect.Parameters["Projection"].SetValue(MyGame.projection);
                    effect.Parameters["LightPosition"].SetValue(MyGame.lightPosition);


                }
                mesh.Draw();




            }
        }


    }
}
