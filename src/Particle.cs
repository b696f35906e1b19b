/*
 * Short-lived sprite effects. The first parameterless construction loads shared textures and the
 * random source. Init sets starting motion, lifetime, texture, fade and technique name per kind,
 * and each Update call advances one step and returns true once the particle has expired.
 * Flame-type kinds re-read their texture from ParticleManage.FireVideoPlayer on each update, so
 * they show its current frame.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace Gauntlet
{
    public class Particle
    {
        public Vector3 pos;
        public Vector3 vpos;
        public Vector3 rot;
        public Color col;
        public int life;
        public bool delete_flag;
		public Texture2D tex;
		public PARTICLE_KIND kind;
        public Vector3 dir;
		/// <summary>
		/// Shared by every particle and created only in the parameterless constructor, so at least
		/// one such construction must happen before Init is called.
		/// </summary>
		public static Random rand;
		private static bool first_flag;
        public string Techniques;
        public float alpha;
        public float scale;

		public static Texture2D blood_tex;
		public static Texture2D blood_tex2;
		public static Texture2D smoke_tex;
		public static Texture2D water_tex;

		public enum PARTICLE_KIND
		{
			NULL,
			FIRE,
			FLAME,
			SMOKE,
			WATER,
			STATIC_FLAME,
			BURN,
		};

        /// <summary>
        /// This and the string-only constructor skip the one-time texture and rand setup.
        /// </summary>
        public Particle(string resname, Vector3 pos, int content_manager_no)
        {
        }
        public Particle()
        {
			// first_flag makes the texture loads and Random creation run once; later particles
			// reuse the static fields.
			if(first_flag == false){
				rand = new Random();
				blood_tex = Program.game.Content.Load<Texture2D>("texture\\bloodtex"); 
				blood_tex2 = Program.game.Content.Load<Texture2D>("texture\\bloodtex2"); 
				smoke_tex = Program.game.Content.Load<Texture2D>("texture\\smoketex"); 
				water_tex = Program.game.Content.Load<Texture2D>("texture\\watertex"); 
				first_flag = true;
			}
		}
		public Particle(string resname)
		{
		}
		public void Init(PARTICLE_KIND kind,Vector3 pos)
		{
			this.kind = kind;
			switch(kind){
			case PARTICLE_KIND.FIRE:
                Techniques = "Particle";
                // Next(1000)-500 gives -500 to 499 on X and Z; normalizing keeps only a random
                // horizontal heading.
                dir.X = rand.Next(1000)-500;
				dir.Y = 0;
				dir.Z = rand.Next(1000)-500;
				dir.Normalize();
				life = 15;
				tex = blood_tex;
				this.pos = pos;
                alpha = 1.0f;
                scale = 7;
				break;
			case PARTICLE_KIND.FLAME:
                Techniques = "ParticleAdd";
				dir.X = rand.Next(1000)-500;
				dir.Y = 0;
				dir.Z = rand.Next(1000)-500;
				dir.Normalize();
				// With r = Next(1000) in 0 to 999, horizontal speed is at most 999/10000/100,
				// about 0.001 per update, and upward speed is r/10000*0.25, so r = 500 gives
				// 0.0125.
				vpos = dir*(float)rand.Next(1000)/10000*1/100;
				vpos.Y = 1.0f*rand.Next(1000)/10000*0.25f;
				life = 90;
				tex = ParticleManage.FireVideoPlayer.GetTexture();
				this.pos = pos;
                alpha = 1.0f;
                scale = 5;
                break;
			case PARTICLE_KIND.SMOKE:
                Techniques = "ParticleHalfAlphaNotClip";
				dir.X = rand.Next(1000)-500;
				dir.Y = 0;
				dir.Z = rand.Next(1000)-500;
				dir.Normalize();
				vpos = dir*(float)rand.Next(1000)/10000*1/500;
				// Horizontal spread here stays under 0.0002, so this constant 0.001 on X dominates
				// and the smoke drifts one way.
				vpos.X += 0.001f;
				vpos.Y = 1.0f*rand.Next(1000)/10000*0.15f;
				rot.Z = 0;
				// Matches the fade: alpha drops 0.003 per update from 1.0 and reaches 0 at about
				// the 334th update.
				life = 334;
				tex = smoke_tex;
				this.pos = pos;
                alpha = 1.0f;
                scale = 10;
				col = Color.White;
				break;
			case PARTICLE_KIND.WATER:
                Techniques = "ParticleHalfAlphaNotClip";
				dir.X = rand.Next(1000)-500;
				dir.Y = 0;
				dir.Z = rand.Next(1000)-500;
				dir.Normalize();
				vpos = dir*(float)rand.Next(1000)/10000*0.3f;
				// Adding 0.001 keeps the upward start speed positive even when Next returns 0.
				vpos.Y = 1.0f*rand.Next(1000)/10000*0.95f + 0.001f;
				// No life is set; WATER expires only when it falls below Y = 0.
				tex = water_tex;
				this.pos = pos;
				this.pos += vpos;
                alpha = 1.0f;
                scale = 10;
				col = Color.DarkGray;
				break;
			case PARTICLE_KIND.STATIC_FLAME:
                Techniques = "ParticleAdd";
				// Update never changes life for STATIC_FLAME and never returns true for it.
				life = -1;
				tex = ParticleManage.FireVideoPlayer.GetTexture();
				this.pos = pos;
                alpha = 1.0f;
                scale = 30;
				break;
			case PARTICLE_KIND.BURN:
                Techniques = "ParticleAdd";
				// tex is left for Update to fill from the video player; alpha loses 0.02 per step,
				// so it is still about 0.4 when life runs out after 30 updates.
				life = 30;
				this.pos = pos;
                alpha = 1.0f;
                scale = 7;
				break;
			}
		}
        public virtual void Draw()
		{
		}
        public virtual void DrawAlpha()
        {
        }
        public virtual void DrawShadow(int mode)
        {

        }
        public virtual void DrawDepth()
        {
        }
        public virtual bool Update(GameTime gameTime)
		{
			bool ret = false;

			switch(kind){
			case PARTICLE_KIND.FIRE:
				if(life > 0)life--;
				col = Color.Red;
				// FIRE never moves; its scale shrinks with life, from 4.5 + 3.5·sin(1), about 7.4,
				// at 15 down to 4.5 at 0.
				scale = (float)(4.5f + 3.5f * Math.Sin(life/15.0f));
				if(life == 0)ret = true;
				if(pos.Y < 0)ret = true;
				break;
			case PARTICLE_KIND.FLAME:
				pos += vpos;
				if(life > 0)life--;
				col = Color.Red;
				if(life == 0)ret = true;
				if(pos.Y < 0)ret = true;
				tex = ParticleManage.FireVideoPlayer.GetTexture();
				if(alpha > 0)alpha -= 0.03f;
				if(alpha < 0)alpha = 0;
				break;
			case PARTICLE_KIND.SMOKE:
				pos += vpos;
				if(life > 0)life--;
				if(life == 0)ret = true;
				if(alpha > 0)alpha -= 0.003f;
				if(alpha < 0)alpha = 0;
				break;
			case PARTICLE_KIND.WATER:
                // Vertical speed falls 0.003 per update, so an upward start of 0.05 peaks after
                // about 17 updates.
                vpos.Y -= 0.003f;
				pos += vpos;
				if(pos.Y < 0)ret = true;
				if(alpha > 0)alpha -= 0.006f;
				if(alpha < 0)alpha = 0;
				break;
			case PARTICLE_KIND.STATIC_FLAME:
				col = Color.Red;
				tex = ParticleManage.FireVideoPlayer.GetTexture();
				break;
			case PARTICLE_KIND.BURN:
				col = Color.White;
				tex = ParticleManage.FireVideoPlayer.GetTexture();
				if(alpha > 0)alpha -= 0.02f;
				if(alpha < 0)alpha = 0;
				if(life > 0)life--;
				if(life == 0)ret = true;
				break;
			}
			return ret;
        }
		public void CalVertAnim()
		{
		}
	}
}
