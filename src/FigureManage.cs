/*
 * Keeps every figure in one singly linked list threaded through Figure.next and headed by
 * figure_list. Update and each draw pass walk it in list order, which is insertion order. Removal
 * happens in two stages: a figure sets delete_flag (as Enemy2 does once defeated), and Deletes
 * later unlinks all flagged figures. So a figure that flags itself during UpdateFigures is still
 * linked when the walk reads its next. CountEnemy and CountHero scan the same list by type.
 */
using Microsoft.Xna.Framework;

namespace Gauntlet
{
    static class FigureManage
    {
        /// <summary>
        /// Head of the list. Null means empty, and DeleteAll empties the list by dropping the head
        /// alone.
        /// </summary>
        static Figure figure_list = null;
        //---------------------------------------------------------
        //---------------------------------------------------------
        public static void Add(Figure fg)
        {
            // Appends fg at the tail by walking from the head, so each add costs one step per
            // figure already listed. fg.next is kept as it is, so whatever it already points to
            // stays linked behind it.
            Figure tmp = figure_list;
            Figure old = null;
            if (figure_list == null)
            {
                figure_list = fg;
                return;
            }
            while (true)
            {
                if (tmp == null)
                {
                    tmp = fg;
                    if (old != null)
                    {
                        old.next = tmp;
                    }
                    break;
                }
                old = tmp;
                tmp = tmp.next;
            }
            return;
        }
        //---------------------------------------------------------
        //---------------------------------------------------------
        static public void DeleteAll()
        {
            figure_list = null;
        }
        //---------------------------------------------------------
        //---------------------------------------------------------
        public static void Delete(Figure figure)
        {
            // Unlinks the first node that is the same object as figure, moving the head when it is
            // first. A figure not in the list leaves the list unchanged. The removed figure's next
            // still points into the list.
            Figure tmp = figure_list;
            Figure old = null;
            while (true)
            {
                if (tmp == null)
                {
                    break;
                }
                if (tmp == figure)
                {
                    if (old == null)
                    {
                        // 見つかった
                        figure_list = tmp.next;
                    }
                    else
                    {
                        old.next = tmp.next;
                    }
                    break;
                }
                old = tmp;
                tmp = tmp.next;
            }
            return;
        }
        
        //---------------------------------------------------------
        //---------------------------------------------------------
        public static int CountEnemy()
        {
            // Counts figures of type ENEMY whose boss_flag is false. Every ENEMY figure is cast to
            // Enemy, so that type must be given only to Enemy objects.
            int cnt = 0;
            Figure tmp = figure_list;
            while (true)
            {
                if (tmp == null)
                {
                    break;
                }
                if (tmp.type == Figure.FIGURE_TYPE.ENEMY)
                {
                    Enemy enm = (Enemy)tmp;
                    if (enm.boss_flag == false)
                    {
                        cnt++;
                    }
                }
                tmp = tmp.next;
            }
            return cnt;
        }
        public static int CountHero()
        {
            int cnt = 0;
            Figure tmp = figure_list;
            while (true)
            {
                if (tmp == null)
                {
                    break;
                }
                if (tmp.type == Figure.FIGURE_TYPE.HERO)
                {
                    cnt++;
                }
                tmp = tmp.next;
            }
            return cnt;
        }
        //---------------------------------------------------------
        //---------------------------------------------------------
        public static void Deletes()
        {
            // Each pass stops at the first flagged figure, unlinks it and restarts from the head.
            // The loop ends after a pass finds none, so k flagged figures take k + 1 passes.
            bool flag;
            do
            {
                Figure tmp = figure_list;
                flag = false;
                while (true)
                {
                    if (tmp == null)
                    {
                        break;
                    }
                    if (tmp.delete_flag == true)
                    {
                        Delete(tmp);
                        flag = true;
                        break;
                    }
                    tmp = tmp.next;
                }
            } while (flag == true);
        }
        //---------------------------------------------------------
        //---------------------------------------------------------
        public static void DrawFigures()
        {
            Figure tmp = figure_list;
            while (true)
            {
                if (tmp == null)
                {
                    break;
                }
                tmp.Draw();
                tmp = tmp.next;
            }
            return;
        }
        public static void DrawFiguresAlpha()
        {
            Figure tmp = figure_list;
            while (true)
            {
                if (tmp == null)
                {
                    break;
                }
                tmp.DrawAlpha();
                tmp = tmp.next;
            }
            return;
        }
        public static void DrawFiguresDepth()
        {
            Figure tmp = figure_list;
            while (true)
            {
                if (tmp == null)
                {
                    break;
                }
                tmp.DrawDepth();
                tmp = tmp.next;
            }
            return;
        }
        //---------------------------------------------------------
        //---------------------------------------------------------
        public static void UpdateFigures(GameTime gameTime)
        {
            // Calls Update in list order. Each figure's next is read after its Update returns, so
            // setting delete_flag there does not break the walk.
            Figure tmp = figure_list;
            while (true)
            {
                if (tmp == null)
                {
                    break;
                }
                tmp.Update(gameTime);
                tmp = tmp.next;
            }
            return;
        }
        public static void DrawFiguresShadow(int mode)
        {
            // mode is passed unchanged to every figure's DrawShadow. Enemy2 uses it as an index
            // into MyGame.ShadowProjections.
            Figure tmp = figure_list;
            while (true)
            {
                if (tmp == null)
                {
                    break;
                }
                tmp.DrawShadow(mode);
                tmp = tmp.next;
            }
            return;
        }
    }
}
