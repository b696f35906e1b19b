/*
 * Base scene object: the three-argument constructor can load a model and every constructor but the
 * parameterless one registers the instance with FigureManage. Subclasses override the empty
 * virtual draw, damage and update hooks. Update advances the animation player, and GetWorldMatrix
 * places the model from rot.Y, up_dir and pos.
 */
#region Using Statements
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
    public class Figure
    {
        public Model model;
        public Vector3 pos;
        public Vector3 vpos;
        public Vector3 rot;
        public Vector3 normal;
        public Quaternion up_dir;
        public int id;
        public Figure next;
        public SkinnedModel.AnimationPlayer animationPlayer;
        public int age;
        public bool delete_flag;
        public int life;
        public int max_life;
        public int delay;

		public FIGURE_TYPE type;

		public string name = "NoName";

		public enum FIGURE_TYPE
		{
			HERO,
			ENEMY,
			TARU,
			ANM_FIGURE,
			STAGE,
		};

        /// <summary>
        /// Only content_manager_no 0 loads a model; 1 or any other value leaves model null. The
        /// motion fields are reset before the figure is registered with FigureManage.
        /// </summary>
        public Figure(string resname, Vector3 pos, int content_manager_no)
        {
			switch(content_manager_no){
			case 0://ステージ
				model = Program.game.Content.Load<Model>(resname);
				break;
			case 1:
				break;
			}
			rot = new Vector3(0, 0, 0);
            vpos = new Vector3(0, 0, 0);
            this.pos = pos;
            delete_flag = false;
            age = 0;
            delay = 0;
			FigureManage.Add(this);
        }
        /// <summary>
        /// Unlike the other two constructors, this one sets nothing and does not register with
        /// FigureManage.
        /// </summary>
        public Figure()
        {
        }
        /// <summary>
        /// Registers with FigureManage but ignores resname, loads nothing and leaves every field at
        /// its default.
        /// </summary>
        public Figure(string resname)
		{
			FigureManage.Add(this);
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
		public virtual void GetDamage(Shot shot)
		{
		}
        /// <summary>
        /// No constructor here assigns animationPlayer, so it must be set before this runs or a
        /// NullReferenceException results.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            // 自動ループさせながらタイマーを進める
            animationPlayer.Update(gameTime.ElapsedGameTime, true);
		}

        /// <summary>
        /// XNA multiplies row vectors, so the yaw about Y is applied first, then the up_dir tilt,
        /// then the move to pos.
        /// </summary>
        public Matrix GetWorldMatrix()
        {
            Matrix matWorld =
                Matrix.CreateRotationY(rot.Y) 
                * Matrix.CreateFromQuaternion(up_dir) 
                * Matrix.CreateTranslation(new Vector3(pos.X , pos.Y , pos.Z));
            return matWorld;
        }
    }
}
