/*
 * Drives one enemy that walks to a slot around the hero, throws close-range attacks at random, and
 * reacts to hits until it is knocked out and removed. Update is a state machine on state: WALK
 * runs Walk, attack and small-damage states return to WALK when their Anm range ends, and the
 * FUTTOBI then KAIFUKU sequence either revives the enemy or scores and deletes it. GetDamage
 * lowers life, refreshes the shared enemy meter and chooses between a small flinch and being sent
 * flying. Update, Draw, DrawShadow and DrawDepth all return early when the hero is more than 20
 * units away.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Gauntlet
{
    class Enemy4 : Enemy
    {
        /// <summary>
        /// Each member indexes Anm, so member order must stay in step with table order; PUNCH and
        /// PUNCH_LEFT must stay adjacent because Walk selects PUNCH + punch_rl.
        /// </summary>
        protected enum ENEMY4_ANM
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
            CROUCH
        }
        /// <summary>
        /// Frame ranges handed to the animation player through FirstJump and Jump, looked up by
        /// casting an ENEMY4_ANM value to int.
        /// </summary>
        protected SkinnedModel.ANMTBL[] Anm = new SkinnedModel.ANMTBL[] {
        new SkinnedModel.ANMTBL( 1,40, 1 ),
        new SkinnedModel.ANMTBL( 40,60, -1 ),
        new SkinnedModel.ANMTBL(80,89, -1),
        new SkinnedModel.ANMTBL(89,99, -1),
        new SkinnedModel.ANMTBL(99,139, -1 ),
        new SkinnedModel.ANMTBL(139,159, -1 ),
        new SkinnedModel.ANMTBL(159,201, -1 ),
        new SkinnedModel.ANMTBL(201,221, -1),
        new SkinnedModel.ANMTBL(221,254, 221),
        new SkinnedModel.ANMTBL(1,40, -1 ),
        new SkinnedModel.ANMTBL(254,274, -1 ),
        new SkinnedModel.ANMTBL(327,349, -1 )

        ,new SkinnedModel.ANMTBL(132,150,-1)
        ,new SkinnedModel.ANMTBL(153,158,-1)
        };

        /// <summary>
        /// Loaded through the game's content manager as each instance is created, then bound to the
        /// NormalMap and SpecMap parameters in Draw.
        /// </summary>
        Texture normal_tex = Program.game.Content.Load<Texture>("texture\\Enemy4_NRM");
        Texture spec_tex = Program.game.Content.Load<Texture>("texture\\Enemy4_SPEC");
        public Enemy4(string name, Vector3 pos, int id)
            : base(pos, 0, "fbx\\enemy4")
        {
            this.id = id;
            SkinnedModel.SkinningData skinningData = model.Tag as SkinnedModel.SkinningData;
            // Without SkinningData on the model there is nothing to animate, so construction fails
            // immediately.
            if (skinningData == null)
            {
                throw new InvalidOperationException
                    ("This model does not contain a SkinningData tag.");
            }
            animationPlayer = new SkinnedModel.AnimationPlayer(skinningData, true);
            SkinnedModel.AnimationClip clip = skinningData.AnimationClips["Take 001"];
            animationPlayer.StartClip(clip);
            // A new enemy starts in the walk range and WALK state with 500 of 500 life.
            animationPlayer.FirstJump(Anm[(int)ENEMY4_ANM.WALK]);
            state = ENEMY_STATE.WALK;
            life = 500;
            max_life = 500;

            type = FIGURE_TYPE.ENEMY;
            this.name = name;
        }

        void Walk()
        {
            Vector3 advance = new Vector3();
            Vector3 target = new Vector3();
            Vector3 old_pos = pos;

            // The target lies 0.7 units from the hero at an angle of id*10 degrees, so enemies
            // with different ids spread around the hero; for id 9 the angle is 90 degrees, sin is
            // 1 and cos is 0, so the target sits 0.7 units toward negative X of the hero.
            target.X = MainGame.Hero.pos.X - (float)Math.Sin(MathHelper.ToRadians(id * 10)) * 0.7f;
           target.Z = MainGame.Hero.pos.Z + (float)Math.Cos(MathHelper.ToRadians(id * 10)) * 0.7f;
            advance = target - pos;
            // Flattening before Normalize keeps the step horizontal; dividing by 50 makes each
            // step 0.02 units long.
            advance.Y = 0;
            advance.Normalize();
            advance = advance / 50;

            // The expression exceeds 6 only when it equals 7, so for one window of 120 counts in
            // every 960 the enemy backs away; VBlankCnt 900 gives 900/120 = 7 and 7 % 8 = 7.
            if (MyGame.VBlankCnt / 120 % 8 > 6)
            {
                advance *= -1;
            }


            pos += advance;

            Vector3 nor;
            float height = MapManage.HeightCheck(pos, out nor);

            // A height change above 0.2 after the step counts as a blocked move: the step is
            // undone and the enemy is snapped to the ground at its old spot; otherwise it follows
            // the terrain at the new spot.
            if (Math.Abs(height - pos.Y) > 0.2f)
            {
                pos = old_pos;
                height = MapManage.HeightCheck(pos, out nor);
                pos.Y = height;
            }
            else
            {
                pos.Y = height;
            }

            TurnToHero();
            Vector3 vdist = pos - MainGame.Hero.pos;
            // Within 2 units of the hero each call has a 9 in 1000 chance to punch; the punch
            // returns early, so the kick roll below is reached only when no punch fired.
            if (height + 0.1f > pos.Y && MyGame.rand.Next(1000) < 9 && vdist.Length() < 2)
            {

                // ShotManage.shot is a shared scratch shot; every field the hit needs is set here
                // before it is handed to ShotManage.Add.
                ShotManage.shot.pos = pos + new Vector3(0, 0.7f, 0);
                ShotManage.shot.shot_type = Shot.SHOT_TYPE.SMALL;
                ShotManage.shot.shot_owner = Shot.SHOT_OWNER.ENEMY;
                ShotManage.shot.rot.Y = rot.Y;
                ShotManage.shot.delay = 0;
                ShotManage.shot.age = 2;

                // Rotating (0, 0, 0.3) by rot.Y minus 90 degrees gives a vector along the enemy's
                // facing, used to place the hit 0.3 units in front of it.
                Vector3 vt = new Vector3(0, 0, 0.3f);
                vt = Vector3.Transform(vt, Matrix.CreateRotationY(rot.Y - MathHelper.ToRadians(90)));

                ShotManage.shot.vpos = vt;

                ShotManage.shot.pos += ShotManage.shot.vpos;

                // Dividing by 1000 leaves the punch almost stationary; it has no delay and an age
                // of 2.
                ShotManage.shot.vpos = ShotManage.shot.vpos / 1000;
                ShotManage.shot.length = 0.5f;
                ShotManage.shot.power = 5;
                ShotManage.Add(ref ShotManage.shot);

                // punch_rl picks the PUNCH or PUNCH_LEFT entry, and flipping its low bit
                // afterwards makes the next punch use the other entry.
                animationPlayer.Jump(Anm[(int)ENEMY4_ANM.PUNCH+punch_rl]);
                state = ENEMY_STATE.PUNCH;
                punch_rl ^= 1;
                return;
            }
            // An independent 3 in 1000 roll per call under the same range condition.
            if (height + 0.1f > pos.Y && MyGame.rand.Next(1000) < 3 && vdist.Length() < 2)
            {

                ShotManage.shot.pos = pos + new Vector3(0, 0.2f, 0);

                ShotManage.shot.shot_type = Shot.SHOT_TYPE.BIG;
                ShotManage.shot.shot_owner = Shot.SHOT_OWNER.ENEMY;
                // Integer division gives a delay of 15 and an age of 17.
                ShotManage.shot.delay = 30 / 2;
                ShotManage.shot.rot.Y = rot.Y;
                ShotManage.shot.age = 35 / 2;

                Vector3 vt = new Vector3(0, 0, 0.3f);
                vt = Vector3.Transform(vt, Matrix.CreateRotationY(rot.Y - MathHelper.ToRadians(90)));

                ShotManage.shot.vpos = vt;

                ShotManage.shot.pos += ShotManage.shot.vpos;

                // The kick keeps a tenth of the forward vector, so it moves 0.03 units per step,
                // with a longer reach of 1.5 and power 10.
                ShotManage.shot.vpos = ShotManage.shot.vpos / 10;
                ShotManage.shot.length = 1.5f;
ShotManage.shot.power = 10;
                ShotManage.Add(ref ShotManage.shot);
                animationPlayer.Jump(Anm[(int)ENEMY4_ANM.KICK]);
                state = ENEMY_STATE.KICK;
            }



        }
        void TurnToHero()
        {
            Vector3 vdist = pos - MainGame.Hero.pos;
            // Sets rot.Y from the horizontal offset between enemy and hero plus a fixed 90 degree
            // correction; Walk, GetDamage and the non-game branch of Update use it to face the
            // hero.
            rot.Y = (float)Math.Atan2(vdist.X, vdist.Z) + MathHelper.ToRadians(-90);
        }

        bool Punch()
        {
            return false;
        }
        void Jump()
        {
        }
        public override void Update(GameTime gameTime)
        {
            Vector3 dist = pos - MainGame.Hero.pos;
            // Beyond 20 units the enemy is frozen, and even its animation does not advance.
            if (dist.Length() > 20)
            {
                return;
            }
            animationPlayer.Update(gameTime.ElapsedGameTime, true);
            float height;
            Vector3 nor;
            // Outside the main game state the enemy only sticks to the ground and faces the hero,
            // with no movement, attacks or state changes.
            if (MainGame.state != MainGame.MAINGAME_STATE.MAIN_GAME)
            {
                pos.Y = MapManage.HeightCheck(pos, out nor);
                TurnToHero();
                return;
            }
            switch (state)
            {
                default:
                    break;
                case ENEMY_STATE.WALK:
                    Walk();
                    break;
                // Attack states only wait for their Anm range to end, then return to walking.
                case ENEMY_STATE.PUNCH:
                    if (animationPlayer.IsEnd())
                    {
                        animationPlayer.Jump(Anm[(int)ENEMY4_ANM.WALK]);
                        state = ENEMY_STATE.WALK;
                    }
                    break;
                case ENEMY_STATE.KICK:
                    if (animationPlayer.IsEnd())
                    {
                        animationPlayer.Jump(Anm[(int)ENEMY4_ANM.WALK]);
                        state = ENEMY_STATE.WALK;
                    }
                    break;
                case ENEMY_STATE.DAMAGE_SMALL:
                    // Applies gravity of 0.005 per update to vpos and keeps the enemy from sinking
                    // below the ground.
                    vpos.Y -= 0.005f;
                    pos += vpos;
                    height = MapManage.HeightCheck(pos, out nor);
                    if (pos.Y < height)
                    {
                        pos.Y = height;
                    }
                    if (animationPlayer.IsEnd())
                    {
                        animationPlayer.Jump(Anm[(int)ENEMY4_ANM.WALK]);
                        state = ENEMY_STATE.WALK;
                    }
                    break;
                case ENEMY_STATE.DAMAGE_FUTTOBI:
                    vpos.Y -= 0.005f;
                    pos += vpos;
                    height = MapManage.HeightCheck(pos, out nor);
                    // While the ground is more than 0.15 above the enemy's feet, the horizontal
                    // move is undone one vpos at a time, at most 200 times, so a flying enemy is
                    // not left inside raised terrain.
                    for (int i = 0; i < 200 && height > pos.Y + 0.15f; i++)
                    {
                        pos.X -= vpos.X;
                        pos.Z -= vpos.Z;
                        height = MapManage.HeightCheck(pos, out nor);
                    }
                    // Landing ends the flight and starts the KAIFUKU range.
                    if (pos.Y < height)
                    {
                        pos.Y = height;
                        animationPlayer.Jump(Anm[(int)ENEMY4_ANM.DAMAGE_KAIFUKU]);
                        state = ENEMY_STATE.DAMAGE_KAIFUKU;
                    }
                    break;
                case ENEMY_STATE.DAMAGE_KAIFUKU:
                    // Cleared on every update so no knock-back velocity remains when walking
                    // resumes.
                    vpos = new Vector3(0, 0, 0);
                    if (animationPlayer.IsEnd())
                    {
                        // The enemy dies only here, after landing and its KAIFUKU range ending; a
                        // KO adds 350 to the score and takes it out of EnemyList before
                        // delete_flag is set.
                        if (life > 0)
                        {
                            animationPlayer.Jump(Anm[(int)ENEMY4_ANM.WALK]);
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
                case ENEMY_STATE.SPECIAL:
                    break;
                case ENEMY_STATE.JUMP:
                    break;
                case ENEMY_STATE.JUMP_KICK:
                    break;
                case ENEMY_STATE.CROUCH:
                    break;
            }
        }
        public override void SetMeter(int life, int old_life)
        {
            // Writes the shared enemy meter, so the enemy hit most recently replaces whatever it
            // showed, and display_time restarts with each hit.
            MainGame.enemy_meter.name = name;
            MainGame.enemy_meter.face_tex = Program.game.Content.Load<Texture2D>("texture\\enemyface3");
            MainGame.enemy_meter.meter_max = max_life;
            MainGame.enemy_meter.meter_length = life;
            MainGame.enemy_meter.meter_length_old = old_life;
            MainGame.enemy_meter.display_time = 180;
        }
        public override void GetDamage(Shot shot)
        {
            // Hits are ignored while TSUKAMARE, while already flying, and once life is 0, so a
            // knocked-out enemy cannot be hit again.
            if (state == ENEMY_STATE.TSUKAMARE)
            {
                return;
            }
            if (state == ENEMY_STATE.DAMAGE_FUTTOBI)
            {
                return;
            }
            if (life == 0)
            {
                return;
            }
            rot.Y = MainGame.Hero.rot.Y + MathHelper.ToRadians(180);
            // Life is clamped at 0; life 8 hit by power 10 gives -2, stored as 0, which then
            // forces the flying branch below.
            int old_life = life;
            this.life -= shot.power;
            if (life < 0)
            {
                life = 0;
            }
            SetMeter(life, old_life);
            TurnToHero();
            // BIG and SPECIAL hits, and any hit that empties life, send the enemy flying; a SMALL
            // hit only makes it flinch.
            if (shot.shot_type == Shot.SHOT_TYPE.BIG || shot.shot_type == Shot.SHOT_TYPE.SPECIAL
                || life == 0)
            {
                state = ENEMY_STATE.DAMAGE_FUTTOBI;

                // Knock-back starts from the shot's velocity, while SPECIAL hits push straight
                // away from the shot's position at 0.04 units per update; every flight starts with
                // an upward speed of 0.12.
                vpos = shot.vpos;
                if (shot.shot_type == Shot.SHOT_TYPE.SPECIAL)
                {
                    vpos = pos - shot.pos;
                    vpos.Normalize();
                    vpos = vpos / 25;

                }

                vpos.Y = 0.12f;
                animationPlayer.Jump(Anm[(int)ENEMY4_ANM.DAMAGE_BIG]);
                MyGame.PlaySE1("naguru");
                ParticleManage.AddExplosion(new Vector3(pos.X, shot.pos.Y, pos.Z));

            }
            else if (shot.shot_type == Shot.SHOT_TYPE.SMALL)
            {
                if (state != ENEMY_STATE.DAMAGE_FUTTOBI)
                {
                    state = ENEMY_STATE.DAMAGE_SMALL;
                    animationPlayer.Jump(Anm[(int)ENEMY4_ANM.DAMAGE_SMALL]);
                }
                MyGame.PlaySE1("naguru");

                ParticleManage.AddExplosion(shot.pos);
            }
        }
        public override void Draw()
        {
            // A KO'd enemy in KAIFUKU is hidden on two counts out of every four: VBlankCnt 0 and 1
            // give 0 after /2 %2 and are skipped, 2 and 3 are drawn, so it blinks before removal.
            if (MyGame.VBlankCnt / 2 % 2 == 0)
            {
                if (life == 0 && state == ENEMY_STATE.DAMAGE_KAIFUKU)
                {
                    return;
                }
            }

            Vector3 dist = pos - MainGame.Hero.pos;
            if (dist.Length() > 20)
            {
                return;
            }
            Quaternion[] skinRotations = animationPlayer.GetSkinRotations();
            Vector3[] skinTraslations = animationPlayer.GetSkinTraslations();

            Matrix world;

            // Unlike DrawShadow and DrawDepth, this world matrix leaves out up_dir.
            world =
                Matrix.CreateRotationY(rot.Y + MathHelper.ToRadians(270)) *
             Matrix.CreateTranslation(
             new Vector3(pos.X, pos.Y, pos.Z));

            Matrix workView;
            workView = MyGame.view;


            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                  Vector3 hpos=MainGame.Hero.pos;
                    effect.CurrentTechnique = effect.Techniques["SkinnedModelTechnique"];
                    effect.Parameters["Interest"].SetValue(hpos);
                    effect.Parameters["BoneRotations"].SetValue(skinRotations);
                    effect.Parameters["BoneTranslations"].SetValue(skinTraslations);
                    effect.Parameters["World"].SetValue(world);
                    effect.Parameters["View"].SetValue(workView);
                    effect.Parameters["Projection"].SetValue(MyGame.projection);
                    effect.Parameters["LightPosition"].SetValue(MyGame.lightPosition);
                    effect.Parameters["NormalMap"].SetValue(normal_tex);
                    effect.Parameters["SpecMap"].SetValue(spec_tex);

                    effect.Parameters["IBLMap"].SetValue(MyGame.ibl_tex);
                    effect.Parameters["CameraPosition"].SetValue(MyGame.cameraPos);

                    // All three shadow targets and their projections are bound, sharing one
                    // ShadowView.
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
        /// Renders depth from ShadowView using ShadowProjections[mode], so mode must be a valid
        /// index into that array.
        /// </summary>
        public override void DrawShadow(int mode)
        {
            Vector3 dist = pos - MainGame.Hero.pos;
            if (dist.Length() > 20)
            {
                return;
            }



            Quaternion[] skinRotations = animationPlayer.GetSkinRotations();
            Vector3[] skinTraslations = animationPlayer.GetSkinTraslations();

            Matrix world;
            world =
                Matrix.CreateRotationY(rot.Y + MathHelper.ToRadians(270)) *
                    Matrix.CreateFromQuaternion(up_dir) *
             Matrix.CreateTranslation(
             new Vector3(pos.X, pos.Y, pos.Z));

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    effect.CurrentTechnique = effect.Techniques["SkinnedModelDepthTechnique"];
                    effect.Parameters["BoneRotations"].SetValue(skinRotations);
                    effect.Parameters["BoneTranslations"].SetValue(skinTraslations);
                    effect.Parameters["World"].SetValue(world);
                    effect.Parameters["View"].SetValue(MyGame.ShadowView);
                    effect.Parameters["Projection"].SetValue(MyGame.ShadowProjections[mode]);
                }
                mesh.Draw();
            }
        }
        /// <summary>
        /// Uses the same depth technique as DrawShadow, but with the camera's view and projection.
        /// </summary>
        public override void DrawDepth()
        {
            Vector3 dist = pos - MainGame.Hero.pos;
            if (dist.Length() > 20)
            {
                return;
            }


            Quaternion[] skinRotations = animationPlayer.GetSkinRotations();
            Vector3[] skinTraslations = animationPlayer.GetSkinTraslations();

            Matrix world;

            world =
              Matrix.CreateRotationY(rot.Y + MathHelper.ToRadians(270)) *
              Matrix.CreateFromQuaternion(up_dir) *
            Matrix.CreateTranslation(
            new Vector3(pos.X, pos.Y, pos.Z));

            Matrix workView;
            workView = MyGame.view;


            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    effect.CurrentTechnique = effect.Techniques["SkinnedModelDepthTechnique"];
                    effect.Parameters["BoneRotations"].SetValue(skinRotations);
                    effect.Parameters["BoneTranslations"].SetValue(skinTraslations);
                    effect.Parameters["World"].SetValue(world);
                    effect.Parameters["View"].SetValue(workView);
                    effect.Parameters["Projection"].SetValue(MyGame.projection);
                    effect.Parameters["LightPosition"].SetValue(MyGame.lightPosition);
                }
                mesh.Draw();
            }
        }
    }
}
