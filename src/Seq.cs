/*
 * Base class for game screens. Public wrappers let another object run a screen's protected
 * LoadContent, Update and Draw, and empty virtual hooks are left for subclasses. A screen is not a
 * Game of its own: on MonoGame every Game opens a window, and the game's window then stays blank.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Gauntlet
{
    public class Seq
    {
        protected virtual void LoadContent()
        {
        }
        protected virtual void Update(GameTime gameTime)
        {
        }
        protected virtual void Draw(GameTime gameTime)
        {
        }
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
