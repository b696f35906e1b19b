/*
 * Draws a status meter for the hero or an enemy: a name, a 32-pixel face with a blinking cross at
 * zero, and an outlined bar whose red trail lags behind a green or yellow fill. InitLife sets the
 * scale and SetLife feeds the current life. Each Update lowers the trail one step toward that life
 * and counts display_time down.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Gauntlet
{
    public class Meter
    {
        /// <summary>
        /// Picks the screen position by kind and registers the meter with MeterManage; face_tex is
        /// not loaded here.
        /// </summary>
        public Meter(string name, METER_KIND kind)
        {
            this.name = name;
            this.kind = kind;
            pos = pos_tbl[(int)kind];
            delete_flag = false;
            MeterManage.Add(this);
            batsu_tex = Program.game.Content.Load<Texture2D>("texture\\facebatsu");
            meter_tex = Program.game.Content.Load<Texture2D>("texture\\meter_tex");
        }

        public Meter()
        {
        }

        public Vector2 pos;
        public bool delete_flag;
        public Meter next;
        public METER_KIND kind;
        public string name;
        public Texture2D face_tex;
        public Texture2D batsu_tex;
        public Texture2D meter_tex;
        public int meter_max;
        public int meter_length;
        public int meter_length_old;

        /// <summary>
        /// Number of Update calls the meter stays visible; Draw skips everything at zero.
        /// </summary>
        public int display_time;

        public enum METER_KIND
        {
            HERO,
            ENEMY,
        }

        /// <summary>
        /// Indexed by METER_KIND: HERO at (200,108), ENEMY 34 pixels below it.
        /// </summary>
        Vector2[] pos_tbl =
{
// 0
new Vector2(200.0f,108.0f),
// 1
new Vector2(200.0f,142.0f),
};

        public virtual void Draw()
        {
            if (display_time == 0)
            {
                return;
            }

            DrawName();
            DrawFace();
            DrawMeter();
        }


        public void DrawName()
        {
            MyGame.stringBuilder.Length = 0;
            MyGame.stringBuilder.Append(name);
            MyGame.DrawMessage(pos + new Vector2(32.0f, 0.0f), MyGame.stringBuilder, MyGame.DMStyle.Fat, Color.White);
        }

        public void DrawFace()
        {
            MyGame.spriteBatch.Draw(face_tex, new Rectangle((int)pos.X, (int)pos.Y, 32, 32), Color.White);
            // The cross appears only at zero life and blinks with VBlankCnt: on for 8 counts, then
            // off for the next 8.
            if (meter_length == 0 && MyGame.VBlankCnt / 8 % 2 == 0)
            {
                MyGame.spriteBatch.Draw(batsu_tex, new Rectangle((int)pos.X, (int)pos.Y, 32, 32), Color.White);
            }
        }
        public void DrawMeter()
        {
            // 上線
            MyGame.spriteBatch.Draw(MyGame.white_tex, new Rectangle((int)(pos.X + 32.0f), (int)(pos.Y + 16.0f), 256, 1), Color.White);
            // 下線
            MyGame.spriteBatch.Draw(MyGame.white_tex, new Rectangle((int)(pos.X + 32.0f), (int)(pos.Y + 31), 256, 1), Color.White);
            // 左線
            MyGame.spriteBatch.Draw(MyGame.white_tex, new Rectangle((int)(pos.X + 32.0f), (int)(pos.Y + 16.0f), 1, 16), Color.White);
            // 右線
            MyGame.spriteBatch.Draw(MyGame.white_tex, new Rectangle((int)(pos.X + 32.0f + 256.0f), (int)(pos.Y + 16.0f), 1, 16), Color.White);

            // 赤色
            int redLine = meter_length_old * 254 / meter_max;
            // The fill area is 254 by 14, one pixel inside the 256-wide outline. meter_max must be
            // nonzero, so InitLife runs first. With meter_length_old 50 of 100, redLine is 127.
            MyGame.spriteBatch.Draw(meter_tex,
                new Rectangle((int)(pos.X + 32.0f + 1.0f), (int)(pos.Y + 16.0f + 1.0f), redLine, 14),
                Color.Red);

            Color color = Color.LightGreen;
            // Integer half: with meter_max 101, a value of 50 stays green and 49 turns yellow.
            if (meter_length < meter_max / 2)
            {
                color = Color.Yellow;
            }

            // 緑色
            int greenLine = meter_length * 254 / meter_max;
            // Drawn over the red, so red shows only where the trail exceeds the current value.
            MyGame.spriteBatch.Draw(meter_tex,
                new Rectangle((int)(pos.X + 32.0f + 1.0f), (int)(pos.Y + 16.0f + 1.0f), greenLine, 14),
                color);
        }

        public virtual void Update(GameTime gameTime)
        {
            // The trail only falls, one unit per call; if life rises above it, the green fill
            // covers it.
            if (meter_length < meter_length_old)
            {
                meter_length_old--;
            }

            if (display_time>0)
            {
                display_time--;
            }
        }
        /// <summary>
        /// Leaves meter_length_old alone, so a drop shows as a shrinking red trail.
        /// </summary>
        public void SetLife(Figure fg)
        {
            meter_length  = fg.life;
        }
        /// <summary>
        /// Setting all three equal starts with a full bar and no trail.
        /// </summary>
        public void InitLife(Figure fg)
        {
            meter_max = fg.life;
            meter_length = fg.life;
            meter_length_old = fg.life;
        }
    }
}
