/*
 * Drives one enemy type that closes in on the hero, attacks by adding enemy shots through
 * ShotManage, reacts to incoming shots and finally removes itself. Update runs a state machine on
 * state: WALK calls Walk, which moves and may start PUNCH or KICK, while GetDamage switches into
 * DAMAGE_SMALL or DAMAGE_FUTTOBI, and a landed DAMAGE_FUTTOBI becomes DAMAGE_KAIFUKU. Attack and
 * damage states wait for their animation to end before going back to WALK. Motions are picked by
 * casting an ENEMY2_ANM value to an index into Anm, and Update, Draw, DrawShadow and DrawDepth
 * return early while the enemy is more than 20 units from the hero.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SkinnedModel;

namespace Gauntlet
{
    class Enemy2 : Enemy
    {
        /// <summary>
        /// Places the enemy at pos with life 500 and starts it walking. id spreads enemies around
        /// the hero in Walk, and name is shown on the enemy meter. Throws InvalidOperationException
        /// when the model has no SkinningData tag, because the animation player is built from it.
        /// </summary>
        public Enemy2(string name, Vector3 pos, int id)
            : base(pos, 0, @"fbx\enemy2")
        {
            this.id = id ;
            SkinningData skinningData = model.Tag as SkinningData;
            if (skinningData == null)
            {
                throw new InvalidOperationException
                    ("This model does not contain a SkinningData tag.");
            }
            // Create an animation player, and start decoding an animation clip.
            animationPlayer = new AnimationPlayer(skinningData, true);
            AnimationClip clip = skinningData.AnimationClips["Take 001"];
            animationPlayer.StartClip(clip);
            animationPlayer.FirstJump(Anm[(int)ENEMY2_ANM.WALK]);
            state = ENEMY_STATE.WALK;
            life = 500;
            max_life = 500;
            type = FIGURE_TYPE.ENEMY ;
            this.name = name;
        }
        /// <summary>
        /// Values are used only as indices into Anm through an int cast, so their order has to
        /// match the order of the table rows.
        /// </summary>
        enum ENEMY2_ANM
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
        /// Row n belongs to the ENEMY2_ANM value n. WALK is 8, so Anm[8] is the row (221, 254,
        /// 221), and PUNCH + 1 gives PUNCH_LEFT's row.
        /// </summary>
        ANMTBL[] Anm = new ANMTBL[]{
            new ANMTBL(  1f, 40f,  1f),
            new ANMTBL( 40f, 60f, -1f),
            new ANMTBL( 80f, 89f, -1f),
            new ANMTBL( 89f, 99f, -1f),
            new ANMTBL( 99f,139f, -1f),

            new ANMTBL(139f,159f, -1f),
            new ANMTBL(159f,201f, -1f),
            new ANMTBL(201f,221f, -1f),
            new ANMTBL(221f,254f,221f),
            new ANMTBL(  1f, 40f, -1f),

            new ANMTBL(254f,274f, -1f),
            new ANMTBL(327f,349f, -1f),
            new ANMTBL(132f,150f, -1f),
            new ANMTBL(153f,158f, -1f)};

        /// <summary>
        /// Field initializers run when each Enemy2 is constructed, so Program.game.Content must
        /// already be usable then. Both maps are bound to the shader in Draw.
        /// </summary>
        Texture normal_tex = Program.game.Content.Load<Texture>(@"texture\Enemy2_NRM");
        Texture spec_tex = Program.game.Content.Load<Texture>(@"texture\Enemy2_SPEC");

        /// <summary>
        /// Called from Update while in WALK. It takes a fixed step toward a spot beside the hero,
        /// keeps the enemy on the terrain and faces the hero. When close, it may start a punch or
        /// kick and return.
        /// </summary>
        void Walk()
        {
            Vector3 dir = new Vector3();
            Vector3 target = new Vector3();
            Vector3 back = pos;
            // The goal sits 0.7 units from the hero at an angle of id times 10 degrees, so enemies
            // with different ids gather at different spots. For id 9 the angle is 90°, giving the
            // hero's X minus 0.7 and the hero's own Z.
            target.X = MainGame.Hero.pos.X - (float)Math.Sin(MathHelper.ToRadians(this.id * 10)) * 0.7f;
            target.Z = MainGame.Hero.pos.Z + (float)Math.Cos(MathHelper.ToRadians(this.id * 10)) * 0.7f;
            dir = target - pos;
            dir.Y = 0.0f;
            dir.Normalize();
            // The vector is flattened and normalized first, so each step is 0.02 units long
            // whatever the distance to the goal.
            dir /= 50.0f;
            // VBlankCnt / 120 % 8 exceeds 6 only at 7. So in one 120-count window out of every 960
            // counts the enemy steps away from the goal instead.
            if ((MyGame.VBlankCnt / 120 % 8) > 6)
            {
                dir *= -1.0f;
            }
            pos = pos + dir;
            Vector3 nml;
            float height = MapManage.HeightCheck(pos, out nml);

            // A step that would change height by more than 0.2 is undone, which keeps the enemy
            // off steep rises and drops. Either way, Y ends on the terrain height.
            if (Math.Abs(height - pos.Y) > 0.2f)
            {
                pos = back;
                height = MapManage.HeightCheck(pos, out nml);
                pos.Y = height;
            }
            else
            {
                pos.Y = height;
            }
            TurnToHero();
            Vector3 dif = pos - MainGame.Hero.pos;
            // Within 2 units of the hero, a punch starts when the draw is below 9, a chance of 9
            // in 1000 per call.
            if (height + 0.1f > pos.Y && MyGame.rand.Next(1000) < 9 && dif.Length() < 2)
            {
                // ShotManage.shot is a shared template. Its fields are all set here before
                // ShotManage.Add receives it by ref.
                ShotManage.shot.pos = pos + new Vector3(0, 0.7f, 0);
                ShotManage.shot.shot_type = Shot.SHOT_TYPE.SMALL;
                ShotManage.shot.shot_owner = Shot.SHOT_OWNER.ENEMY;
                ShotManage.shot.rot.Y = rot.Y;
                ShotManage.shot.delay = 0;
                ShotManage.shot.age = 2;
                // 移動ベクトル
                Vector3 trs = new Vector3(0, 0, 0.3f);
                // TurnToHero set rot.Y to the angle of (pos - hero) minus 90°. Taking off another
                // 90° makes this rotation turn (0,0,0.3) into a 0.3-long vector from the enemy
                // toward the hero.
                trs = Vector3.Transform(trs, Matrix.CreateRotationY(rot.Y - MathHelper.ToRadians(90.0f)));
                ShotManage.shot.vpos = trs;
                // The shot starts 0.3 units toward the hero, then its vpos is cut to a length of
                // 0.0003.
                ShotManage.shot.pos += ShotManage.shot.vpos;
                ShotManage.shot.vpos /= 1000.0f;

                ShotManage.shot.length = 0.5f;
                ShotManage.shot.power = 5;
                ShotManage.Add(ref ShotManage.shot);
                // PUNCH + punch_rl picks either PUNCH or the row one higher, PUNCH_LEFT. The XOR
                // below flips the low bit, so successive punches alternate rows.
                animationPlayer.Jump(Anm[(int)ENEMY2_ANM.PUNCH + punch_rl]);
                this.state = ENEMY_STATE.PUNCH;
                punch_rl ^= 1;
                return;
            }
            // Reached only when no punch started, so a kick takes a separate 3-in-1000 roll at the
            // same 2-unit range.
            if (height + 0.1f > pos.Y && MyGame.rand.Next(1000) < 3 && dif.Length() < 2)
            {
                ShotManage.shot.pos = pos + new Vector3(0, 0.2f, 0);
                ShotManage.shot.shot_type = Shot.SHOT_TYPE.BIG;
                ShotManage.shot.shot_owner = Shot.SHOT_OWNER.ENEMY;
                ShotManage.shot.delay = 15;
                ShotManage.shot.rot.Y = rot.Y;
                ShotManage.shot.age = 17;
                // 移動ベクトル
                Vector3 trs = new Vector3(0, 0, 0.3f);
                trs = Vector3.Transform(trs, Matrix.CreateRotationY(rot.Y - MathHelper.ToRadians(90.0f)));
                ShotManage.shot.vpos = trs;
                ShotManage.shot.pos += ShotManage.shot.vpos;
                // Same 0.3 forward offset as the punch, but vpos is kept at 0.03, a hundred times
                // the punch's.
                ShotManage.shot.vpos /= 10.0f;
                ShotManage.shot.length = 1.5f;
                ShotManage.shot.power = 10;
                ShotManage.Add(ref ShotManage.shot);
                animationPlayer.Jump(Anm[(int)ENEMY2_ANM.KICK]);
                this.state = ENEMY_STATE.KICK;
                return;
            }
        }
        /// <summary>
        /// Sets rot.Y from the hero-to-enemy direction. For an enemy straight along +Z from the
        /// hero, Atan2(0, d) is 0 and rot.Y becomes -90°.
        /// </summary>
        void TurnToHero()
        {
            Vector3 dir = pos - MainGame.Hero.pos;
            rot.Y = (float)Math.Atan2(dir.X, dir.Z) + MathHelper.ToRadians(-90);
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
            Vector3 dif = pos - MainGame.Hero.pos;
            // Beyond 20 units the method returns before the animation advances, so distant enemies
            // freeze in both place and pose.
            if (dif.Length() > 20)
            {
                return;
            }
            animationPlayer.Update(gameTime.ElapsedGameTime, true);
            // Outside MAIN_GAME the animation still plays, but the enemy only stays on the ground
            // and keeps facing the hero.
            if (MainGame.state != MainGame.MAINGAME_STATE.MAIN_GAME)
            {
                Vector3 nml;
                pos.Y = MapManage.HeightCheck(pos, out nml);
                TurnToHero();
                return;
            }
            switch (state)
            {
                case ENEMY_STATE.WALK:
                    Walk();
                    break;
                case ENEMY_STATE.PUNCH:
                    // PUNCH and KICK both hold until the attack clip ends, then return to WALK.
                    // Walk is not called meanwhile, so the enemy stands still during an attack.
                    if (animationPlayer.IsEnd() == false)
                    {
                        break;
                    }
                    animationPlayer.Jump(Anm[(int)ENEMY2_ANM.WALK]);
                    this.state = ENEMY_STATE.WALK;
                    break;
                case ENEMY_STATE.KICK:
                    if (animationPlayer.IsEnd() == false)
                    {
                        break;
                    }
                    animationPlayer.Jump(Anm[(int)ENEMY2_ANM.WALK]);
                    this.state = ENEMY_STATE.WALK;
                    break;
                case ENEMY_STATE.DAMAGE_SMALL:
                    // Applies gravity of 0.005 per call to any existing vpos and clamps Y to the
                    // terrain, so an upward push settles on the ground while the clip plays.
                    vpos.Y -= 0.005f;
                    pos += vpos;
                    {
                        Vector3 nml;
                        float height = MapManage.HeightCheck(pos, out nml);
                        if (pos.Y < height) pos.Y = height;
                    }
                    if (animationPlayer.IsEnd() == false)
                    {
                        break;
                    }
                    animationPlayer.Jump(Anm[(int)ENEMY2_ANM.WALK]);
                    this.state = ENEMY_STATE.WALK;
                    break;
                case ENEMY_STATE.DAMAGE_FUTTOBI:
                    // Knocked-back flight: vpos.Y starts at 0.12 from GetDamage and loses 0.005
                    // per call, so the enemy rises for 24 calls before falling.
                    vpos.Y -= 0.005f;
                    pos += vpos;
                    {
                        Vector3 nml;
                        float height = MapManage.HeightCheck(pos, out nml);
                        int cnt = 0;
                        // If the move ends more than 0.15 below the terrain, the horizontal move
                        // is stepped back one vpos at a time until clear, capped at 200 steps.
                        while (height > pos.Y + 0.15f)
                        {
                            pos.X -= vpos.X;
                            pos.Z -= vpos.Z;
                            height = MapManage.HeightCheck(pos, out nml);
                            cnt++;
                            if (cnt == 200) {
                                break ;
                            }
                        }
                        if (pos.Y < height)
                        {
                            pos.Y = height;
                            animationPlayer.Jump(Anm[(int)ENEMY2_ANM.DAMAGE_KAIFUKU]);
                            this.state = ENEMY_STATE.DAMAGE_KAIFUKU;
                        }
                    }
                    break;
                case ENEMY_STATE.DAMAGE_KAIFUKU:
                    vpos = new Vector3(0, 0, 0);
                    if (animationPlayer.IsEnd() == false)
                    {
                        break;
                    }
                    if (life > 0)
                    {
                        animationPlayer.Jump(Anm[(int)ENEMY2_ANM.WALK]);
                        this.state = ENEMY_STATE.WALK;
                        break;
                    }
                    // A defeated enemy is worth 350 points. It leaves MainGame.EnemyList at once,
                    // while delete_flag lets FigureManage.Deletes unlink it from the figure list
                    // later.
                    MainGame.score += 350;
                    MainGame.EnemyList.Remove(this);
                    delete_flag = true;
                    break;
            }
        }
        /// <summary>
        /// Points the shared enemy meter at this enemy, using max_life as the full bar and keeping
        /// the old life alongside the new one.
        /// </summary>
        public override void SetMeter(int life, int old_life)
        {
            MainGame.enemy_meter.name = name;
            MainGame.enemy_meter.face_tex = Program.game.Content.Load<Texture2D>(@"texture\enemyface2");

            MainGame.enemy_meter.meter_max = max_life;
            MainGame.enemy_meter.meter_length = life;
            MainGame.enemy_meter.meter_length_old = old_life;
            MainGame.enemy_meter.display_time = 180;
        }
        /// <summary>
        /// Hits are ignored while in TSUKAMARE, while already flying in DAMAGE_FUTTOBI, or once
        /// life is 0.
        /// </summary>
        public override void GetDamage(Shot shot)
        {
            if (this.state == ENEMY_STATE.TSUKAMARE)
            {
                return;
            }
            if (this.state == ENEMY_STATE.DAMAGE_FUTTOBI)
            {
                return;
            }
            if (life == 0)
            {
                return;
            }
            rot.Y = MainGame.Hero.rot.Y + MathHelper.ToRadians(180);
            {
                // Life drops by shot.power and is clamped at 0. For example, a power 10 shot on
                // life 5 leaves 0, and the meter receives 0 and the old value 5.
                int old = life;
                life -= shot.power;
                if (life < 0)
                {
                    life = 0;
                }
                SetMeter(life, old);
            }
            TurnToHero();
            // Big, special or killing hits launch the enemy. It takes the shot's vpos as its own
            // and gets an upward speed of 0.12, which the DAMAGE_FUTTOBI branch of Update then
            // plays out.
            if (shot.shot_type == Shot.SHOT_TYPE.BIG || shot.shot_type == Shot.SHOT_TYPE.SPECIAL || life == 0)
            {
                this.state = ENEMY_STATE.DAMAGE_FUTTOBI;
                this.vpos = shot.vpos;
                if (shot.shot_type == Shot.SHOT_TYPE.SPECIAL)
                {
                    // A special shot instead gives a vector of length 0.04 pointing away from the
                    // shot's position. Its Y is then replaced by 0.12.
                    vpos = pos - shot.pos;
                    vpos.Normalize();
                    vpos /= 25.0f;
                }
                vpos.Y = 0.12f;
                animationPlayer.Jump(Anm[(int)ENEMY2_ANM.DAMAGE_BIG]);
                MyGame.PlaySE1("naguru");
                ParticleManage.AddExplosion(new Vector3(pos.X, shot.pos.Y, pos.Z));
                return;
            }
            if (shot.shot_type == Shot.SHOT_TYPE.SMALL)
            {
                if (this.state != ENEMY_STATE.DAMAGE_FUTTOBI)
                {
                    this.state = ENEMY_STATE.DAMAGE_SMALL;
                    animationPlayer.Jump(Anm[(int)ENEMY2_ANM.DAMAGE_SMALL]);
                }
                MyGame.PlaySE1("naguru");
                ParticleManage.AddExplosion(shot.pos);
            }
        }
        public override void Draw()
        {
            // While a defeated enemy finishes DAMAGE_KAIFUKU, it is drawn for two counts and
            // skipped for the next two, so it blinks until removed.
            if ((MyGame.VBlankCnt / 2 % 2) == 0 && life == 0 && state == ENEMY_STATE.DAMAGE_KAIFUKU)
            {
                return;
            }
            Vector3 dif = pos - MainGame.Hero.pos;
            if (dif.Length() > 20)
            {
                return;
            }
            Quaternion[] skinnedBoneRotation = animationPlayer.GetSkinRotations();
            Vector3[] skinnedBoneTranslations = animationPlayer.GetSkinTraslations();

            // Adding 270° to TurnToHero's -90° offset makes the drawn yaw Atan2 of (pos - hero)
            // plus 180°.
            Matrix world = Matrix.CreateRotationY(rot.Y + MathHelper.ToRadians(270.0f)) * Matrix.CreateTranslation(new Vector3(pos.X, pos.Y , pos.Z));
            Matrix view = MyGame.view;
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    Vector3 interest = MainGame.Hero.pos;
                    // The technique and every parameter are set on each call, because DrawShadow
                    // and DrawDepth switch the same effects to the depth technique.
                    effect.CurrentTechnique = effect.Techniques["SkinnedModelTechnique"];
                    effect.Parameters["Interest"].SetValue(interest);
                    effect.Parameters["BoneRotations"].SetValue(skinnedBoneRotation);
                    effect.Parameters["BoneTranslations"].SetValue(skinnedBoneTranslations);
                    effect.Parameters["World"].SetValue(world);
                    effect.Parameters["View"].SetValue(view);
                    effect.Parameters["Projection"].SetValue(MyGame.projection);
                    effect.Parameters["LightPosition"].SetValue(MyGame.lightPosition);
                    {
                        effect.Parameters["NormalMap"].SetValue(normal_tex);
                        effect.Parameters["SpecMap"].SetValue(spec_tex);
                        effect.Parameters["IBLMap"].SetValue(MyGame.ibl_tex);
                        effect.Parameters["CameraPosition"].SetValue(MyGame.cameraPos);
                        // シャドウマップ
                        effect.Parameters["ShadowMap1"].SetValue(MyGame.ShadowTargets[0]);
                        effect.Parameters["ShadowMap2"].SetValue(MyGame.ShadowTargets[1]);
                        effect.Parameters["ShadowMap3"].SetValue(MyGame.ShadowTargets[2]);

                        effect.Parameters["ShadowView"].SetValue(MyGame.ShadowView);
                        effect.Parameters["ShadowProjection1"].SetValue(MyGame.ShadowProjections[0]);
                        effect.Parameters["ShadowProjection2"].SetValue(MyGame.ShadowProjections[1]);
                        effect.Parameters["ShadowProjection3"].SetValue(MyGame.ShadowProjections[2]);
                    }
                }
                mesh.Draw();
            }
        }
        /// <summary>
        /// Renders depth for one shadow map. mode picks the entry of MyGame.ShadowProjections,
        /// which Draw binds as projections 0 to 2, and the view is the shared ShadowView.
        /// </summary>
        public override void DrawShadow(int mode)
        {
            Vector3 dif = pos - MainGame.Hero.pos;
            if (dif.Length() > 20)
            {
                return;
            }
            Quaternion[] skinnedBoneRotation = animationPlayer.GetSkinRotations();
            Vector3[] skinnedBoneTranslations = animationPlayer.GetSkinTraslations();

            Matrix world = Matrix.CreateRotationY(rot.Y + MathHelper.ToRadians(270.0f)) * Matrix.CreateFromQuaternion(up_dir) * Matrix.CreateTranslation(new Vector3(pos.X, pos.Y, pos.Z));
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    effect.CurrentTechnique = effect.Techniques["SkinnedModelDepthTechnique"];
                    effect.Parameters["BoneRotations"].SetValue(skinnedBoneRotation);
                    effect.Parameters["BoneTranslations"].SetValue(skinnedBoneTranslations);
                    effect.Parameters["World"].SetValue(world);
                    effect.Parameters["View"].SetValue(MyGame.ShadowView);
                    effect.Parameters["Projection"].SetValue(MyGame.ShadowProjections[mode]);
                }
                mesh.Draw();
            }
        }
        public override void DrawDepth()
        {
            Vector3 dif = pos - MainGame.Hero.pos;
            if (dif.Length() > 20)
            {
                return;
            }
            Quaternion[] skinnedBoneRotation = animationPlayer.GetSkinRotations();
            Vector3[] skinnedBoneTranslations = animationPlayer.GetSkinTraslations();

            Matrix world = Matrix.CreateRotationY(rot.Y + MathHelper.ToRadians(270.0f)) * Matrix.CreateFromQuaternion(up_dir) * Matrix.CreateTranslation(new Vector3(pos.X, pos.Y, pos.Z));
            Matrix view = MyGame.view;
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    effect.CurrentTechnique = effect.Techniques["SkinnedModelDepthTechnique"];
                    effect.Parameters["BoneRotations"].SetValue(skinnedBoneRotation);
                    effect.Parameters["BoneTranslations"].SetValue(skinnedBoneTranslations);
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
