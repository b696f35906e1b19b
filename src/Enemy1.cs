/*
 * Drives one melee enemy that walks to its own spot around the hero, fires short-range punch or
 * kick shots at random, and reacts to hits with knock-back, recovery and removal. Update runs a
 * state machine on the inherited state field. Walk and GetDamage set new states and jump the
 * animation player to frame ranges taken from the Anm table by ENEMY1_ANM index. Attacks go out
 * through the shared ShotManage.shot buffer, which is filled field by field before ShotManage.Add.
 * Draw, DrawShadow and DrawDepth feed the same bone pose into the skinned effect with different
 * techniques and cameras, and, like Update, they skip enemies more than 20 units from the hero.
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

namespace Gauntlet
{
	class Enemy1 : Enemy
	{
		/// <summary>
		/// Frame ranges within the single animation clip. Entries are picked by casting an
		/// ENEMY1_ANM value to int, so the order of this array and of the enum must stay aligned.
		/// Only the walk entry has a third value other than -1, and entries 0 and 9 cover the same
		/// frames.
		/// </summary>
		private SkinnedModel.ANMTBL[] Anm=new SkinnedModel.ANMTBL[]{
			new  SkinnedModel.ANMTBL(  1.0f,  40.0f,   1.0f),//0:defalut
			new  SkinnedModel.ANMTBL( 40.0f,  60.0f,  -1.0f),//1:gerikikaeshi
			new  SkinnedModel.ANMTBL( 80.0f,  89.0f,  -1.0f),//2:punch
			new  SkinnedModel.ANMTBL( 89.0f,  99.0f,  -1.0f),//3:hidari jissen
			new  SkinnedModel.ANMTBL( 99.0f, 139.0f,  -1.0f),//4:tobi sekizen geri
			new  SkinnedModel.ANMTBL(139.0f, 159.0f,  -1.0f),//5:big damage
			new  SkinnedModel.ANMTBL(159.0f, 201.0f,  -1.0f),//6:sansensh kakusei
			new  SkinnedModel.ANMTBL(201.0f, 221.0f,  -1.0f),//7:small damage
			new  SkinnedModel.ANMTBL(221.0f, 254.0f, 221.0f),//8:walk
			new  SkinnedModel.ANMTBL(  1.0f,  40.0f,  -1.0f),//9:jump
			new  SkinnedModel.ANMTBL(254.0f, 274.0f,  -1.0f),//10:special
			new  SkinnedModel.ANMTBL(327.0f, 349.0f,  -1.0f),//11:tsukamare dian
			new  SkinnedModel.ANMTBL(132.0f, 150.0f,  -1.0f),//12:19 kagami jump
			new  SkinnedModel.ANMTBL(153.0f, 158.0f,  -1.0f),//13:19 zenpou hammer open
		};

		/// <summary>
		/// Each member's position is its index into Anm, e.g. WALK is 8 and CROUCH is 12. PUNCH (2)
		/// and PUNCH_LEFT (3) must stay adjacent because Walk adds punch_rl (0 or 1) to PUNCH.
		/// </summary>
		enum ENEMY1_ANM{
			DEFAULT=0,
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
		};

		/// <summary>
		/// Normal and specular maps are loaded on construction and bound in Draw; ContentManager
		/// returns its cached asset for a repeated name, so enemies share one texture.
		/// </summary>
		private Texture normal_tex=Program.game.Content.Load<Texture>("texture\\Enemy1_NRM");
		private Texture spec_tex=Program.game.Content.Load<Texture>("texture\\Enemy1_SPEC");

		/// <summary>
		/// Requires the model to carry a SkinningData tag and throws otherwise. The clip named
		/// "Take 001" holds every animation, and the enemy starts in the walk range with 500 life.
		/// </summary>
		public Enemy1(string name,Vector3 pos, int id) : base(pos, 0, "fbx\\enemy0")
		{
			this.id=id;
			SkinningData skinningData=model.Tag as SkinningData;
			if (skinningData == null) {
				throw new System.InvalidOperationException
					("This model does not contain a SkinningData tag.");
			}
			animationPlayer=new AnimationPlayer(skinningData,true);
			AnimationClip clip=skinningData.AnimationClips["Take 001"];
			animationPlayer.StartClip(clip);
			animationPlayer.FirstJump(Anm[(int)ENEMY1_ANM.WALK]);
			state=ENEMY_STATE.WALK;
			this.life=500;
			this.max_life=500;
			this.type=Figure.FIGURE_TYPE.ENEMY;
			this.name=name;
		}

		/// <summary>
		/// Each id gets its own spot 0.7 units from the hero at id*10 degrees, so nearby enemies
		/// spread out instead of stacking; with id 9 the angle is 90 degrees and the target is
		/// hero.X-0.7, hero.Z.
		/// </summary>
		private void Walk()
		{
			Vector3 vhero=new Vector3(0,0,0);
			Vector3 target=new Vector3(0,0,0);
			Vector3 oldpos=this.pos;
			target.X=MainGame.Hero.pos.X-(float)Math.Sin(MathHelper.ToRadians(this.id*10))*0.7f;
			target.Z=MainGame.Hero.pos.Z+(float)Math.Cos(MathHelper.ToRadians(this.id*10))*0.7f;
			vhero=target-this.pos;
			vhero.Y=0;
			vhero.Normalize();
			// Fixed step of 0.02 units per update, whatever the distance.
			vhero/=50.0f;
			// VBlankCnt/120 counts through 0..7 repeatedly; on 7 the step is reversed, so the
			// enemy backs off for 120 of every 960 counts.
			if((MyGame.VBlankCnt/120)%8>6){
				vhero*=-1.0f;
			}
			this.pos+=vhero;
			Vector3 normal;
			float h=MapManage.HeightCheck(this.pos,out normal);
			// A step that would change ground height by more than 0.2 is undone, so the enemy does
			// not walk up walls or off ledges; either way it ends standing on the ground.
			if(Math.Abs(h-this.pos.Y)>0.2f){
				this.pos=oldpos;
				h=MapManage.HeightCheck(this.pos,out normal);
				this.pos.Y=h;
			}else{
				this.pos.Y=h;
			}
			this.TurnToHero();
			Vector3 vdelta=pos-MainGame.Hero.pos;
			// Within 2 units, a punch fires when a 0..999 draw is below 9; otherwise a fresh draw
			// below 3 fires a kick, so each update gives about 0.9% punch and roughly 0.3% kick.
			if(h+0.1f>this.pos.Y && MyGame.rand.Next(1000)<9 && vdelta.Length()<2.0f){
				ShotManage.shot.pos=this.pos+new Vector3(0,0.7f,0);
				ShotManage.shot.shot_type=Shot.SHOT_TYPE.SMALL;
				ShotManage.shot.shot_owner=Shot.SHOT_OWNER.ENEMY;
				ShotManage.shot.rot.Y=this.rot.Y;
				ShotManage.shot.delay=0;
				ShotManage.shot.age=2;
				Vector3 vvel=new Vector3(0.0f,0,0.3f);
				// (0,0,0.3) turned by rot.Y-90 degrees points along the facing; the shot starts
				// one full step ahead, then its velocity shrinks to 0.0003 per update.
				vvel=Vector3.Transform(vvel,Matrix.CreateRotationY(this.rot.Y-MathHelper.ToRadians(90)));
				ShotManage.shot.vpos=vvel;
				ShotManage.shot.pos+=ShotManage.shot.vpos;
				ShotManage.shot.vpos/=1000.0f;
				ShotManage.shot.length=0.5f;
				ShotManage.shot.power=5;
				ShotManage.Add(ref ShotManage.shot);
				this.animationPlayer.Jump(Anm[(int)ENEMY1_ANM.PUNCH+this.punch_rl]);
				this.state=ENEMY_STATE.PUNCH;
				// Alternates the next punch between the PUNCH and PUNCH_LEFT animations.
				this.punch_rl^=1;
			}else if(h+0.1f>this.pos.Y && MyGame.rand.Next(1000)<3 && vdelta.Length()<2.0f){
				ShotManage.shot.pos=this.pos+new Vector3(0,0.2f,0);
				ShotManage.shot.shot_type=Shot.SHOT_TYPE.BIG;
				ShotManage.shot.shot_owner=Shot.SHOT_OWNER.ENEMY;
				ShotManage.shot.delay=15;
				ShotManage.shot.rot.Y=this.rot.Y;
				ShotManage.shot.age=17;
				Vector3 vvel=new Vector3(0.0f,0,0.3f);
				vvel=Vector3.Transform(vvel,Matrix.CreateRotationY(this.rot.Y-MathHelper.ToRadians(90)));
				ShotManage.shot.vpos=vvel;
				ShotManage.shot.pos+=ShotManage.shot.vpos;
				// The kick keeps a tenth of the start vector, 0.03 per update, and its length of
				// 1.5 is three times the punch's.
				ShotManage.shot.vpos/=10.0f;
				ShotManage.shot.length=1.5f;
				ShotManage.shot.power=10;
				ShotManage.Add(ref ShotManage.shot);
				this.animationPlayer.Jump(Anm[(int)ENEMY1_ANM.KICK]);
				this.state=ENEMY_STATE.KICK;
			}
		}

		/// <summary>
		/// vc points from hero to enemy; e.g. an enemy straight along +Z gives atan2(0,1)=0 and
		/// rot.Y=-90 degrees, and Draw adds 270 degrees on top of this.
		/// </summary>
		void TurnToHero(){
			Vector3 vc=pos-MainGame.Hero.pos;
			this.rot.Y=(float)Math.Atan2(vc.X,vc.Z)+MathHelper.ToRadians(-90.0f);
		}

		bool Punch()
		{

			return false;
		}

		void Jump()
		{
		}


		/// <summary>
		/// Enemies over 20 units away neither animate nor act. The animation advances before the
		/// state check so IsEnd reflects this frame, and outside MAIN_GAME the enemy only sticks to
		/// the ground and faces the hero.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			Vector3 vdelta=pos-MainGame.Hero.pos;
			if(vdelta.Length()>20.0f){
				return;
			}

			animationPlayer.Update(gameTime.ElapsedGameTime,true);

			if(MainGame.state!=MainGame.MAINGAME_STATE.MAIN_GAME){
				Vector3 normal;
				this.pos.Y=MapManage.HeightCheck(this.pos,out normal);
				this.TurnToHero();
				return;
			}

			float h;
			Vector3 normal_vector;

		    switch(this.state){
				case ENEMY_STATE.WALK:
					Walk();
					break;
				case ENEMY_STATE.PUNCH:
					if(animationPlayer.IsEnd()){
						animationPlayer.Jump(Anm[(int)ENEMY1_ANM.WALK]);
						state=ENEMY_STATE.WALK;
					}
					break;
				case ENEMY_STATE.KICK:
					if(animationPlayer.IsEnd()){
						animationPlayer.Jump(Anm[(int)ENEMY1_ANM.WALK]);
						this.state=ENEMY_STATE.WALK;
					}
					break;
				case ENEMY_STATE.DAMAGE_SMALL:
					// Gravity of 0.005 per update, with the fall stopped at ground height.
					vpos.Y-=0.005f;
					pos+=vpos;
					h=MapManage.HeightCheck(this.pos,out normal_vector);
					if(pos.Y<h){
						pos.Y=h;
					}
					if(animationPlayer.IsEnd()){
						animationPlayer.Jump(Anm[(int)ENEMY1_ANM.WALK]);
						this.state=ENEMY_STATE.WALK;
					}
					break;
				// Knock-back flight starts with vertical speed 0.12 from GetDamage and loses 0.005
				// each update, so it rises for 24 updates.
				case ENEMY_STATE.DAMAGE_FUTTOBI:
					vpos.Y-=0.005f;
					pos+=vpos;
					h=MapManage.HeightCheck(this.pos,out normal_vector);
					int cnt=0;
					// While the ground is more than 0.15 above the enemy, as after flying into a
					// wall, the horizontal step is undone, up to 200 times, so it is not left
					// inside terrain.
					do{
						if(h>pos.Y+0.15f){
							pos.X-=vpos.X;
							pos.Z-=vpos.Z;
							h=MapManage.HeightCheck(this.pos,out normal_vector);
							cnt++;
						}else{
							break;
						}
					}while(cnt!=200);
					// Landing switches to recovery, which applies no further gravity.
					if(pos.Y<h){
						pos.Y=h;
					    animationPlayer.Jump(Anm[(int)ENEMY1_ANM.DAMAGE_KAIFUKU]);
						this.state=ENEMY_STATE.DAMAGE_KAIFUKU;
					}
					break;
				case ENEMY_STATE.DAMAGE_KAIFUKU:
					// Recovery holds still until its animation ends, then either resumes walking
					// or, at zero life, adds 350 score, leaves EnemyList and sets delete_flag.
					vpos=new Vector3(0,0,0);
					if(animationPlayer.IsEnd()){
						if(life>0){
							animationPlayer.Jump(Anm[(int)ENEMY1_ANM.WALK]);
							this.state=ENEMY_STATE.WALK;
						}else{
							MainGame.score+=350;
							MainGame.EnemyList.Remove(this);
							this.delete_flag=true;
						}
					}
					break;
		    }
		}

		/// <summary>
		/// Publishes this enemy's name, face, max life and before/after life to the shared enemy
		/// meter, with display_time set to 3*60 = 180.
		/// </summary>
		public override void SetMeter(int life,int old_life)
		{	
		    MainGame.enemy_meter.name=this.name;
			MainGame.enemy_meter.face_tex=Program.game.Content.Load<Texture2D>("texture\\enemyface");
			MainGame.enemy_meter.meter_max=this.max_life;
			MainGame.enemy_meter.meter_length=life;
			MainGame.enemy_meter.meter_length_old=old_life;
			MainGame.enemy_meter.display_time=3*60;
		}


		/// <summary>
		/// Hits are ignored while grabbed, while flying, or once life is 0, so a defeated enemy
		/// cannot be scored twice.
		/// </summary>
		public override void GetDamage(Shot shot)
		{
		    if(this.state==ENEMY_STATE.TSUKAMARE ||
		       this.state==ENEMY_STATE.DAMAGE_FUTTOBI){
				return;
			}
			if(this.life==0){
				return;
			}
			this.rot.Y=MainGame.Hero.rot.Y+MathHelper.ToRadians(180.0f);
			int old_life=this.life;
			// Life is clamped at 0, e.g. 5 life hit for 10 ends at 0, which then forces the
			// knock-back path.
			this.life-=shot.power;
			if(this.life<0){
				this.life=0;
			}
			SetMeter(this.life,old_life);
			TurnToHero();
			// Big and special shots, and any finishing blow, launch the enemy; a special shot
			// pushes it straight away from the shot at 0.04 per update, the others carry over the
			// shot's own velocity.
			if(shot.shot_type==Shot.SHOT_TYPE.BIG||
			   shot.shot_type==Shot.SHOT_TYPE.SPECIAL||
			   this.life==0){
				this.state=ENEMY_STATE.DAMAGE_FUTTOBI;
				this.vpos=shot.vpos;
				if(shot.shot_type==Shot.SHOT_TYPE.SPECIAL){
					this.vpos=pos-shot.pos;
					this.vpos.Normalize();
					this.vpos/=25.0f;
				}
				this.vpos.Y=0.12f;
				this.animationPlayer.Jump(Anm[(int)ENEMY1_ANM.DAMAGE_BIG]);
			    MyGame.PlaySE1("naguru");
			    ParticleManage.AddExplosion(new Vector3(pos.X, shot.pos.Y, pos.Z));
			}else if(shot.shot_type==Shot.SHOT_TYPE.SMALL){
				if(state!=ENEMY_STATE.DAMAGE_FUTTOBI){
					this.state=ENEMY_STATE.DAMAGE_SMALL;
					this.animationPlayer.Jump(Anm[(int)ENEMY1_ANM.DAMAGE_SMALL]);
				}
				MyGame.PlaySE1("naguru");
			    ParticleManage.AddExplosion(shot.pos);
			}
		}

		/// <summary>
		/// While a defeated enemy recovers it blinks: frames where VBlankCnt/2 is even are skipped,
		/// e.g. counts 0-1 hidden, 2-3 shown.
		/// </summary>
		public override void Draw()
		{
			if((MyGame.VBlankCnt/2)%2==0 && this.life==0 &&
			    this.state==ENEMY_STATE.DAMAGE_KAIFUKU){
				return;
			}
			Vector3 vdelta=pos-MainGame.Hero.pos;
			if(vdelta.Length()>20.0f){
				return;
			}

			Quaternion[] srots=animationPlayer.GetSkinRotations();
			Vector3[] stras=animationPlayer.GetSkinTraslations();

			// The model is rotated 270 degrees on top of rot.Y; unlike the shadow and depth
			// passes, this world matrix leaves out up_dir.
			Matrix world=Matrix.CreateRotationY(this.rot.Y+MathHelper.ToRadians(270.0f))*Matrix.CreateTranslation(new Vector3(pos.X,pos.Y,pos.Z));
			Matrix view=MyGame.view;
			foreach (ModelMesh mesh in model.Meshes){
				foreach(Effect effect in mesh.Effects){
					Vector3 interest=MainGame.Hero.pos;
					effect.CurrentTechnique = effect.Techniques["SkinnedModelTechnique"];
					effect.Parameters["Interest"].SetValue(interest);
					effect.Parameters["BoneRotations"].SetValue(srots);
					effect.Parameters["BoneTranslations"].SetValue(stras);
					effect.Parameters["World"].SetValue(world);
					effect.Parameters["View"].SetValue(view);
					effect.Parameters["Projection"].SetValue(MyGame.projection);
					effect.Parameters["LightPosition"].SetValue(MyGame.lightPosition);
					effect.Parameters["NormalMap"].SetValue(this.normal_tex);
					effect.Parameters["SpecMap"].SetValue(this.spec_tex);
					effect.Parameters["IBLMap"].SetValue(MyGame.ibl_tex);
					effect.Parameters["CameraPosition"].SetValue(MyGame.cameraPos);
					// The three shadow maps pair with ShadowProjections[0..2], the same indices
					// DrawShadow renders one at a time by mode.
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
		/// Renders depth from ShadowView; mode selects the entry of ShadowProjections and must be a
		/// valid index into it.
		/// </summary>
		public override void DrawShadow(int mode)
		{
			Vector3 vdelta=pos-MainGame.Hero.pos;
			if(vdelta.Length()>20.0f){
				return;
			}

			Quaternion[] srots=animationPlayer.GetSkinRotations();
			Vector3[] stras=animationPlayer.GetSkinTraslations();

			Matrix world=Matrix.CreateRotationY(this.rot.Y+MathHelper.ToRadians(270.0f))*
				Matrix.CreateFromQuaternion(up_dir) * 
				Matrix.CreateTranslation(new Vector3(pos.X,pos.Y,pos.Z));
			foreach (ModelMesh mesh in model.Meshes){
				foreach(Effect effect in mesh.Effects){
					effect.CurrentTechnique = effect.Techniques["SkinnedModelDepthTechnique"];
					effect.Parameters["BoneRotations"].SetValue(srots);
					effect.Parameters["BoneTranslations"].SetValue(stras);
					effect.Parameters["World"].SetValue(world);
					effect.Parameters["View"].SetValue(MyGame.ShadowView);
					effect.Parameters["Projection"].SetValue(MyGame.ShadowProjections[mode]);
				}
				mesh.Draw();
			}
		}

		/// <summary>
		/// Renders depth with the camera's view and projection, using the same pose and world
		/// matrix as DrawShadow.
		/// </summary>
		public override void DrawDepth()
		{
			Vector3 vdelta=pos-MainGame.Hero.pos;
			if(vdelta.Length()>20.0f){
				return;
			}

			Quaternion[] srots=animationPlayer.GetSkinRotations();
			Vector3[] stras=animationPlayer.GetSkinTraslations();

			Matrix world=Matrix.CreateRotationY(this.rot.Y+MathHelper.ToRadians(270.0f))*Matrix.CreateFromQuaternion(up_dir) * 
				Matrix.CreateTranslation(new Vector3(pos.X,pos.Y,pos.Z));
			Matrix view=MyGame.view;
			foreach (ModelMesh mesh in model.Meshes){
				foreach(Effect effect in mesh.Effects){
					effect.CurrentTechnique = effect.Techniques["SkinnedModelDepthTechnique"];
					effect.Parameters["BoneRotations"].SetValue(srots);
					effect.Parameters["BoneTranslations"].SetValue(stras);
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
