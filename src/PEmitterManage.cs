/*
 * Keeps particle emitters in a singly linked list threaded through each emitter's next field,
 * starting at PEmitter_list. Add appends at the tail, and UpdateEmitters updates every emitter in
 * list order. Deletes removes those marked with delete_flag, so flagged emitters keep updating
 * until Deletes runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Gauntlet
{
    static class PEmitterManage
    {
        private static PEmitter PEmitter_list = null;
        /// <summary>
        /// Walks from the head to the last node and links fg after it, so each add takes time
        /// proportional to the list length.
        /// </summary>
        public static void Add(PEmitter fg)
        {
            PEmitter fgp = PEmitter_list;
            PEmitter prev = null;

            // 最初 NULL の時
            if (PEmitter_list == null)
            {
                PEmitter_list = fg;
                return;
            }


            while (true)
            {
                // 以前のが最後だったら
                if (fgp == null)
                {
                    // これを最後にする
                    fgp = fg;

                    // 一つ前の次のポインタに設定する
                    prev.next = fgp;
                    break;
                }
                prev = fgp;
                fgp = fgp.next;
            }
        }

        /// <summary>
        /// Only drops the head reference; the emitters themselves are not visited.
        /// </summary>
        public static void DeleteAll()
        {
            PEmitter_list = null;
        }

        /// <summary>
        /// Unlinks the first node identical to PEmitter, patching the head when it is first; if it
        /// is absent, nothing changes.
        /// </summary>
        public static void Delete(PEmitter PEmitter)
        {
            PEmitter fg = PEmitter_list;
            PEmitter prev = null;
            while (true)
            {
                if (fg == null)
                {
                    break;
                }

                if (fg == PEmitter)
                {
                    if (prev == null)
                    {
                        PEmitter_list = fg.next;
                    }
                    else
                    {
                        prev.next = fg.next;
                    }
                    // 抜けました
                    break;
                }
                prev = fg;
                fg = fg.next;
            }

        }


        /// <summary>
        /// Each removal breaks out and rescans from the head, repeating until a full pass finds no
        /// flagged emitter; with k flagged emitters that is k+1 passes.
        /// </summary>
        public static void Deletes()
        {

            bool flag;

            do
            {
                PEmitter fg = PEmitter_list;
                flag = false;

                while (true)
                {
                    if (fg == null)
                    {
                        break;
                    }

                    if (fg.delete_flag)
                    {
                        Delete(fg);
                        flag = true;
                        break;
                    }

                    fg = fg.next;
                }
            } while (flag);
        }


        public static void UpdateEmitters(GameTime gameTime)
        {
            PEmitter fg = PEmitter_list;
            while (true)
            {
                if (fg == null)
                {
                    break;
                }

                fg.Update(gameTime);
                fg = fg.next;
            }
        }
    }
}
