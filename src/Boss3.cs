/*
 * A boss enemy that stays dormant until fewer than four enemies remain. On waking it starts the
 * boss music and runs a per-update state machine: it drops in from above, walks toward a spot near
 * the hero, and at random punches or kicks by adding enemy shots. GetDamage moves it into damage
 * states, and Update plays them out until the boss recovers or is removed as dead. The three draw
 * methods pose the skinned model from animationPlayer each frame. The active_flag gate applies to
 * Update, GetDamage and all three draw methods.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SkinnedModel;

namespace Gauntlet{
	internal class Boss3 : Enemy
	{
		/// <summary>
		/// Each value is cast to int to index Anm, so the order of these values must match the
		/// order of the Anm entries.
		/// </summary>
		enum Boss3_ANM{
			DEFAULT,		//èŒæ©
			KICK,			//ç©ºäžã­ãã
			PUNCH,			//ããã¡ã€ã
			PUNCH_LEFT,		//åãã¡ã€ã
			JUMP_KICK,		//ã¹ã¿ã³ãã­ãã¯
			DAMAGE_BIG,		//ãŠãããã¯ãªã³ã°
			DAMAGE_KAIFUKU,	//ãŠãããã¯ãªã³ã°å埩
			DAMAGE_SMALL,	//åŸºæ¬è¢«ãããã¡ãŒãž
			WALK,			//æ©è¡
			JUMP,			//è·³èº
			SPECIAL,		//ãŒããã°ã©ãã³ã«
			TSUKAMARE,		//ã€ãããžâã¯ãµãããèŽéœå
			CROUCH,			//ã¯ãµãããèŽéœ
		}

		bool active_flag;
		
		/// <summary>
		/// Each entry is passed to animationPlayer.FirstJump or Jump to switch actions inside the
		/// single clip started in the constructor; entry i belongs to the i-th Boss3_ANM value.
		/// </summary>
		readonly SkinnedModel.ANMTBL[] Anm = {
			new SkinnedModel.ANMTBL(1,40,1),	//èŒæ©
			new SkinnedModel.ANMTBL(40,60,-1),	//ç©ºäžã­ãã
			new SkinnedModel.ANMTBL(80,89,-1),	//ããã¡ã€ã
			new SkinnedModel.ANMTBL(89,99,-1),	//åãã¡ã€ã
			new SkinnedModel.ANMTBL(99,139,-1),	//ã¹ã¿ã³ãã­ãã¯
			new SkinnedModel.ANMTBL(139,159,-1),//ãŠãããã¯ãªã³ã°
			new SkinnedModel.ANMTBL(159,201,-1),//ãŠãããã¯ãªã³ã°å埩
			new SkinnedModel.ANMTBL(201,221,-1),//åŸºæ¬è¢«ãããã¡ãŒãž
			new SkinnedModel.ANMTBL(221,254,221),	//æ©è¡
			new SkinnedModel.ANMTBL(1,40,-1),	//è·³èº
			new SkinnedModel.ANMTBL(254,274,-1),//ãŒããã°ã©ãã³ã«
			new SkinnedModel.ANMTBL(327,349,-1),//ã€ãããžâã¯ãµãããèŽéœå
			new SkinnedModel.ANMTBL(132,150,-1),//ã¯ãµãããèŽéœ
			new SkinnedModel.ANMTBL(153,158,-1),//æãããèŽéœ
		};

		/// <summary>
		/// Both maps are loaded once per boss through the global content manager and bound in Draw
		/// as NormalMap and SpecMap.
		/// </summary>
		Texture normal_tex = Program.game.Content.Load<Texture>("texture\\Boss0_NRM");
		Texture spec_tex = Program.game.Content.Load<Texture>("texture\\Boss0_SPEC");

		public Boss3(string name, Vector3 pos,int id)
			: base(pos, 0, "fbx\\boss3")
		{
			this.id = id;
			// Look up the bone animation data.
			SkinningData skinningData = model.Tag as SkinningData;
			// Skinned drawing needs the bone data in the model's Tag, so a model without it fails
			// here rather than at draw time.
			if (skinningData == null)
				throw new InvalidOperationException
					("This model does not contain a SkinningData tag.");

			// Create an animation player, and start decoding an animation clip.
			animationPlayer = new AnimationPlayer(skinningData, true);

			// Only this clip is ever started; every later action change goes through Jump with an
			// Anm entry.
			AnimationClip clip = skinningData.AnimationClips["Take 001"];

			animationPlayer.StartClip(clip);
			animationPlayer.FirstJump(Anm[(int)Boss3_ANM.WALK]);
			state = ENEMY_STATE.WALK;

			// Life scales with the stage, for example stage_num 2 gives 1500 + 300 = 1800;
			// max_life keeps that start value for the meter.
			life = 1500 + MainGame.stage_num * 150;
			max_life = life;
			type = FIGURE_TYPE.ENEMY;
			active_flag = false;

			// The boss spawns 10 units above its position with no vertical speed, and the JUMP
			// state set next overrides the WALK state set above, so its first updates are a fall
			// to the ground.
			this.pos.Y += 10;
			vpos.Y = 0;
			state = ENEMY_STATE.JUMP;
			boss_flag = true;
			this.name = name;
		}

		void Walk()
		{
			Vector3 dir=new Vector3();
			Vector3 target = new Vector3();

			Vector3 pos_old = pos;

			//åã¹ããŒãžã§ã³ã¿ãŒã®æ­¢ãŸãå ŽæèšãçŽããª
			target.X = MainGame.Hero.pos.X-(float)(Math.Sin(MathHelper.ToRadians(id * 10))) * 0.7f;
			target.Z = MainGame.Hero.pos.Z+(float)(Math.Cos(MathHelper.ToRadians(id * 10))) * 0.7f;

			dir = target - pos;
			dir.Y = 0;
			dir.Normalize();
			// After normalizing, each update moves the boss a fixed 0.02 units horizontally toward
			// the target.
			dir  /= 50.0f;

			// (VBlankCnt / 120) % 8 exceeds 6 only when it is 7, so the boss backs away during one
			// 120-count window in every 960, for example counts 840 to 959.
			if ((MyGame.VBlankCnt / 120) % 8 > 6)
			{
				dir *= -1;
			}

			pos += dir;

			float h;
			Vector3 normal;
			h = MapManage.HeightCheck(pos, out normal);

			// A height change of more than 0.2 in one step undoes the move and snaps the boss to
			// the ground at its old spot, so it cannot climb or drop over steep edges.
			if ((Math.Abs(h - pos.Y) > 0.2f))
			{
				pos = pos_old;
				h = MapManage.HeightCheck(pos, out normal);
				pos.Y = h;
			}
			else
			{
				pos.Y = h;
			}
			TurnToHero();
			Vector3 vdir = pos - MainGame.Hero.pos;

			// An attack needs the boss on the ground and within 2.0 units of the hero. The punch
			// wins on 9 rolls in 1000; when it fails, the kick branch rolls again and wins on 3 in
			// 1000.
			if ((h + 0.1f > pos.Y) && (MyGame.rand.Next(1000) < 9) && vdir.Length() < 2.0f)
			{

				// ShotManage.shot is a shared template that is filled field by field and then
				// handed to Add by ref. The 0.3 offset is rotated by rot.Y - 90 degrees to match
				// the facing set by TurnToHero, so the hit starts just in front of the boss.
				// Dividing vpos by 1000 then leaves it almost still.
				ShotManage.shot.pos = pos + new Vector3(0, 0.7f, 0.0f);
				ShotManage.shot.shot_type = Shot.SHOT_TYPE.SMALL;
				ShotManage.shot.shot_owner = Shot.SHOT_OWNER.ENEMY;
				ShotManage.shot.rot.Y = rot.Y;
				ShotManage.shot.delay = 0;
				ShotManage.shot.age = 2;
				Vector3 v1 = new Vector3(0.0f, 0.0f, 0.3f);
				v1 = Vector3.Transform(
					v1,
					Matrix.CreateRotationY(
					rot.Y - MathHelper.ToRadians(90.0f)
					)
				);
				ShotManage.shot.vpos = v1;
				ShotManage.shot.pos += ShotManage.shot.vpos;
				ShotManage.shot.vpos /= 1000;
				ShotManage.shot.length = 0.5f;
				ShotManage.shot.power = 5;
				ShotManage.Add(ref ShotManage.shot);
				// punch_rl toggles between 0 and 1, so punches alternate between PUNCH and
				// PUNCH_LEFT.
				animationPlayer.Jump(Anm[(int)Boss3_ANM.PUNCH+punch_rl]);
				state = ENEMY_STATE.PUNCH;
				punch_rl ^= 1;
			}
			else if ((h + 0.1f > pos.Y) && (MyGame.rand.Next(1000) < 3) && vdir.Length() < 2.0f)
			{
				ShotManage.shot.pos = pos + new Vector3(0.0f, 0.2f, 0.0f);
				ShotManage.shot.shot_type = Shot.SHOT_TYPE.BIG;
				ShotManage.shot.shot_owner = Shot.SHOT_OWNER.ENEMY;
				ShotManage.shot.delay = 15;
				ShotManage.shot.rot.Y = rot.Y;
				ShotManage.shot.age = 17;
				Vector3 v1 = new Vector3(0.0f, 0.0f, 0.3f);
				v1 = Vector3.Transform(
					v1,
					Matrix.CreateRotationY(
					rot.Y - MathHelper.ToRadians(90.0f)
					)
				);
				ShotManage.shot.vpos = v1;
				ShotManage.shot.pos += ShotManage.shot.vpos;
				// Unlike the punch, the kick shot keeps a tenth of the offset as speed, 0.03 units
				// per update, and has a longer reach and twice the power.
				ShotManage.shot.vpos /= 10;
				ShotManage.shot.length = 1.5f;
				ShotManage.shot.power = 10;
				ShotManage.Add(ref ShotManage.shot);

				animationPlayer.Jump(Anm[(int)Boss3_ANM.KICK]);
				state = ENEMY_STATE.KICK;
			}
		}

		void TurnToHero()
		{
			Vector3 V1 = pos - MainGame.Hero.pos;
			// Example: with the hero 1 unit along +X, V1 = (-1, 0, 0), Atan2 gives -90 degrees and
			// rot.Y becomes -180 degrees.
			rot.Y = (float)Math.Atan2(V1.X,V1.Z) + MathHelper.ToRadians(-90.0f);
		}

		public override void Update(GameTime gameTime)
		{
			if (!active_flag)
			{
				// Until the count drops below 4, the boss neither updates, takes damage nor draws.
				int n=FigureManage.CountEnemy();
				if (n < 4)
				{
					active_flag = true;
					MyGame.PlayBGM("boss");
				}
				return;
			}

			// The animation advances before the game-state check, so the boss keeps animating
			// while the game is outside MAIN_GAME.
			animationPlayer.Update(gameTime.ElapsedGameTime, true);
			float h;
			Vector3 normal;

			if (MainGame.state != MainGame.MAINGAME_STATE.MAIN_GAME)
			{
				// Outside the main game the boss only stays on the ground and faces the hero.
				pos.Y = MapManage.HeightCheck(pos, out normal);
				TurnToHero();
				return;
			}
			switch (state)
			{
			case ENEMY_STATE.WALK:
				Walk();
				break;
			case ENEMY_STATE.PUNCH:
				if(animationPlayer.IsEnd() == true)
				{
					animationPlayer.Jump(Anm[(int)Boss3_ANM.WALK]);
					state = ENEMY_STATE.WALK;
				}
				break;
			case ENEMY_STATE.KICK:
				if(animationPlayer.IsEnd() == true)
				{
					animationPlayer.Jump(Anm[(int)Boss3_ANM.WALK]);
					state = ENEMY_STATE.WALK;
				}
				break;
			case ENEMY_STATE.DAMAGE_SMALL:
				// Gravity pulls vpos.Y down by 0.005 each update, and the ground clamp keeps the
				// boss from sinking.
				vpos.Y -= 0.005f;
				pos += vpos;
				h = MapManage.HeightCheck(pos, out normal);
				if (pos.Y < h) pos.Y = h;
				if (animationPlayer.IsEnd() == true)
				{
					animationPlayer.Jump(Anm[(int)Boss3_ANM.WALK]);
					state = ENEMY_STATE.WALK;
				}
				break;
			case ENEMY_STATE.DAMAGE_FUTTOBI:
				vpos.Y -= 0.005f;
				pos += vpos;
				h = MapManage.HeightCheck(pos, out normal);
				{
					int cnt = 0;
					// Ground more than 0.15 above the boss means it was knocked into a wall, so it
					// steps back along vpos; the limit of 200 steps keeps this loop bounded.
					while (h > pos.Y + 0.15f)
					{
						pos.X -= vpos.X;
						pos.Z -= vpos.Z;
						h = MapManage.HeightCheck(pos, out normal);
						cnt++;
						if (cnt == 200)
						{
							break;
						}
					}
				}
				// Landing from the knockback starts the get-up animation.
				if (pos.Y < h)
				{
					pos.Y = h;
					animationPlayer.Jump(Anm[(int)Boss3_ANM.DAMAGE_KAIFUKU]);
					state = ENEMY_STATE.DAMAGE_KAIFUKU;
				}
				break;
			case ENEMY_STATE.DAMAGE_KAIFUKU:
				// Velocity is cleared so nothing carries over once the boss stands up.
				vpos = new Vector3(0, 0, 0);
				if (animationPlayer.IsEnd() == true)
				{
					if (life > 0)
					{
						animationPlayer.Jump(Anm[(int)Boss3_ANM.WALK]);
						state = ENEMY_STATE.WALK;
					}
					else
					{
						// The death path runs only after the get-up animation ends with life at 0.
						// The boss is taken out of the lists and the boss count drops, and the
						// stage clears when the last boss goes.
						MainGame.score += 1350;
						MainGame.EnemyList.Remove(this);
						delete_flag = true;
						MapManage.boss_num--;
						if (MapManage.boss_num == 0)
						{
							MainGame.StageClear();
						}
					}
				}
				break;
			case ENEMY_STATE.JUMP:
				vpos.Y -= 0.005f;
				pos += vpos;
				h = MapManage.HeightCheck(pos, out normal);
				// The landing test also requires downward speed, so the boss does not snap to the
				// ground while still rising.
				if ((pos.Y - h < 0)&&(vpos.Y <0))
				{
					pos.Y = h;
					state = ENEMY_STATE.WALK;
					animationPlayer.Jump(Anm[(int)Boss3_ANM.WALK]);
				}
				break;
			default:
				break;
			}
		}

		public override void GetDamage(Shot shot)
		{
			if (!active_flag)
			{
				return;
			}

			
			// Hits are ignored while the boss is grabbed, already knocked back or dead, so a
			// knockback cannot be restarted in mid-air.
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
			int old_life = life;
			life -= shot.power;
			// Life is clamped at 0, which is the value the death check in DAMAGE_KAIFUKU looks
			// for.
			if (life < 0)
			{
				life=0;
			}
			SetMeter(life,old_life);
			TurnToHero();
			// Big and special shots, and any hit that empties life, knock the boss back; a smaller
			// hit that ends life still launches it, so death always passes through the knockback
			// and get-up path.
			if ((shot.shot_type == Shot.SHOT_TYPE.BIG)||
				 (shot.shot_type == Shot.SHOT_TYPE.SPECIAL)||
				 (life==0))
			{
				state = ENEMY_STATE.DAMAGE_FUTTOBI;
				vpos = shot.vpos;
				if (shot.shot_type == Shot.SHOT_TYPE.SPECIAL)
				{
					// A special shot pushes the boss straight away from the shot's position at
					// 0.04 units per update, whatever the shot's own speed.
					vpos = pos - shot.pos;
					vpos.Normalize();
					vpos /= 25;
				}
				// Starting at 0.12 upward, gravity of 0.005 per update brings the boss to the top
				// of its arc after 24 updates.
				vpos.Y = 0.12f;
				animationPlayer.Jump(Anm[(int)Boss3_ANM.DAMAGE_BIG]);

				MyGame.PlaySE1("naguru");
				ParticleManage.AddExplosion(new Vector3(pos.X, shot.pos.Y, pos.Z));
			}
			else if (shot.shot_type == Shot.SHOT_TYPE.SMALL)
			{
				if (state != ENEMY_STATE.DAMAGE_FUTTOBI)
				{
					state = ENEMY_STATE.DAMAGE_SMALL;
					animationPlayer.Jump(Anm[(int)Boss3_ANM.DAMAGE_SMALL]);
				}
				MyGame.PlaySE1("naguru");
				ParticleManage.AddExplosion(shot.pos);
			}
		}

		public override void SetMeter(int life,int old_life)
		{
			MainGame.enemy_meter.name = name;
			// Content.Load returns the cached asset after the first load, so repeating this on
			// each hit does not reload the texture.
			MainGame.enemy_meter.face_tex = Program.game.Content.Load<Texture2D>("texture\\bossface3");
			MainGame.enemy_meter.meter_max = max_life;
			MainGame.enemy_meter.meter_length = life;
			MainGame.enemy_meter.meter_length_old = old_life;
			// The meter shows this boss's name, face and life, with display_time reset to 180 on
			// each hit.
			MainGame.enemy_meter.display_time = 180;
		}
		
		public override void Draw()
		{
			if (!active_flag)
			{
				return;
			}

			// While dead and getting up, the boss is hidden when (VBlankCnt / 2) % 2 is 0, so it
			// blinks two frames off and two on; counts 0 and 1 hide it, 2 and 3 show it.
			if((MyGame.VBlankCnt/2)%2==0)
			{
				if ((life == 0) && (state == ENEMY_STATE.DAMAGE_KAIFUKU))
				{
					return;
				}
			}


			Quaternion[] bones = animationPlayer.GetSkinRotations();
			Vector3[] btrans = animationPlayer.GetSkinTraslations();


			// Render the skinned mesh.
			Matrix world = Matrix.CreateRotationY(rot.Y+MathHelper.ToRadians(270)) * Matrix.CreateTranslation(new Vector3(pos.X, pos.Y, pos.Z));
			Matrix view = MyGame.view;

			foreach (ModelMesh mesh in model.Meshes)
			{
				foreach (Effect effect in mesh.Effects)
				{
					// The shader's Interest parameter gets the hero's position.
					Vector3 interest = MainGame.Hero.pos;
					effect.CurrentTechnique = effect.Techniques["SkinnedModelTechnique"];
					effect.Parameters["Interest"].SetValue(interest);
					effect.Parameters["BoneRotations"].SetValue(bones);
					effect.Parameters["BoneTranslations"].SetValue(btrans);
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
		/// mode picks which of the ShadowProjections to render into, matching the three shadow maps
		/// that Draw binds.
		/// </summary>
		public override void DrawShadow(int mode)
		{
			if (!active_flag)
			{
				return;
			}

			Quaternion[] bones = animationPlayer.GetSkinRotations();
			Vector3[] btrans = animationPlayer.GetSkinTraslations();

			// Render the skinned mesh.
			Matrix world = Matrix.CreateRotationY(rot.Y+MathHelper.ToRadians(270)) * Matrix.CreateFromQuaternion(up_dir) * Matrix.CreateTranslation(new Vector3(pos.X, pos.Y, pos.Z));

			foreach (ModelMesh mesh in model.Meshes)
			{
				foreach (Effect effect in mesh.Effects)
				{
					effect.CurrentTechnique = effect.Techniques["SkinnedModelDepthTechnique"];
					effect.Parameters["BoneRotations"].SetValue(bones);
					effect.Parameters["BoneTranslations"].SetValue(btrans);
					effect.Parameters["World"].SetValue(world);
					effect.Parameters["View"].SetValue(MyGame.ShadowView);
					effect.Parameters["Projection"].SetValue(MyGame.ShadowProjections[mode]);
				}

				mesh.Draw();
			}
		}
		/// <summary>
		/// Depth is rendered from the camera view and projection, not the light's.
		/// </summary>
		public override void DrawDepth()
		{
			if (!active_flag)
			{
				return;
			}

			Quaternion[] bones = animationPlayer.GetSkinRotations();
			Vector3[] btrans = animationPlayer.GetSkinTraslations();

			// Render the skinned mesh.
			Matrix world = Matrix.CreateRotationY(rot.Y + MathHelper.ToRadians(270)) * Matrix.CreateFromQuaternion(up_dir) * Matrix.CreateTranslation(new Vector3(pos.X, pos.Y, pos.Z));
			Matrix view = MyGame.view;

			foreach (ModelMesh mesh in model.Meshes)
			{
				foreach (Effect effect in mesh.Effects)
				{
					effect.CurrentTechnique = effect.Techniques["SkinnedModelDepthTechnique"];
					effect.Parameters["BoneRotations"].SetValue(bones);
					effect.Parameters["BoneTranslations"].SetValue(btrans);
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
