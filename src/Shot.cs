//ゲーム空間に発射される弾

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Gauntlet
{
    /// <summary>
    /// Holds one projectile's data. ShotManage keeps a fixed pool of these and copies new values
    /// into a free one instead of allocating.
    /// </summary>
    public class Shot
    {
        public enum SHOT_TYPE
        {
            SMALL,
            BIG,
            SPECIAL,
        };
        public enum SHOT_OWNER
        {
            HERO,
            ENEMY,
        };

        public SHOT_TYPE	shot_type;
        public SHOT_OWNER	shot_owner;
        public Vector3	pos;
        public Vector3	vpos;
        public Vector3	rot;
        public int age;
        public bool delete_flag;
        public int life;
        public int delay;
        public float length;
        public int power;

        public Shot()
        {
            vpos = new Vector3(0.2f, 0.0f, 0.0f);
            delete_flag = false;
            age = 2;
        }

        /// <summary>
        /// Moves by vpos and decrements age, marking the shot for deletion on the update where age
        /// reaches exactly 0, so age 2 lasts two updates. delay counts down separately and only
        /// gates hit checks. The returned delete_flag tells ShotManage.Update to free the slot.
        /// </summary>
        public bool Update(GameTime gameTime)
        {
            pos += vpos;
            --age;
            if ( age == 0 )
            {
                delete_flag = true;
            }
            //遅延
            if (delay > 0)
            {
                --delay;
            }

            return delete_flag;
        }
    }
}
