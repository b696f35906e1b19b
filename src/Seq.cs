/*
 * Base class for game screens built on Game. Public wrappers let another object run a screen's
 * protected LoadContent, Update and Draw, and empty virtual hooks are left for subclasses.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Gauntlet
{
    public class Seq : Game
    {
        public void LoadContents()
        {
            LoadContent();
        }
        public void Updates(GameTime gameTime)
        {
            Update(gameTime);
        }
        public void Draws(GameTime gameTime)
        {
            Draw(gameTime);
        }

        /// <summary>
        /// Empty by default; subclasses override it as needed.
        /// </summary>
        public virtual void ConstDraw()
        {

        }

        /// <summary>
        /// 3D 描画前に呼び出す。
        /// </summary>
        public virtual void SpriteDrawsBefore3D()
        {
        }

        /// <summary>
        /// 3D 描画の後に呼び出す。
        /// </summary>
        public virtual void SpriteDrawsAfter3D()
        {
        }
    }
}
