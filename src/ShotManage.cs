//ショット全体を管理

using System;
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
    /// Pools up to 200 shots. indexs is a permutation of pool slots: its first ShotMax entries are
    /// the live shots, and the rest are free slots in the order they will be reused.
    /// </summary>
    static class ShotManage
    {
        private const int Shot_MAX = 200;

        private static Shot[] Shots;
        private static int[]  indexs;

        public static int ShotMax;
        /// <summary>
        /// shot is a shared template that callers fill before Add(ref shot). Because it is reused,
        /// any field a caller leaves unset keeps an earlier value.
        /// </summary>
        public static Shot shot;

        //初期化
        public static void Init()
        {
            ShotMax = 0;

            // Init must run before Add or Update. It preallocates every Shot once and fills indexs
            // with 0..199, so all slots start free.
            Shots = new Shot[Shot_MAX];
            for (int i = 0; i < Shot_MAX; ++i)
            {
                Shots[i] = new Shot();
            }

            indexs = new int[Shot_MAX];
            for (int i = 0; i < Shot_MAX; ++i)
            {
                indexs[i] = i;
            }

            shot = new Shot();
        }

        /// <summary>
        /// Copies the template's fields into the first free slot, indexs[ShotMax], and extends the
        /// live range by one. There is no capacity check: with 200 live shots, indexs[ShotMax] is
        /// past the end of the array and the access throws.
        /// </summary>
        public static void Add(ref Shot fg)
        {
            int index = indexs[ShotMax];

            Shots[index].shot_type = fg.shot_type;
            Shots[index].shot_owner = fg.shot_owner;
            Shots[index].pos = fg.pos;
            Shots[index].rot = fg.rot;
            Shots[index].vpos = fg.vpos;
            Shots[index].life = fg.life;
            Shots[index].delay = fg.delay;
            Shots[index].delete_flag = false;
            Shots[index].age = fg.age;
            Shots[index].length = fg.length;
            Shots[index].power  = fg.power;
            ++ShotMax;
        }

        //アップデート
        public static void Update(GameTime gameTime)
        {
            // When a shot expires, Delete swaps it to the end of the live range and i steps back,
            // so the shot moved into position i is still updated in this pass. For example, with
            // live [a, b, c], b expires at i = 1, indexs becomes [a, c, b], ShotMax becomes 2, and
            // i = 1 is visited again for c.
            for (int i = 0; i < ShotMax; ++i)
            {
                int index = indexs[i];
                if (Shots[index].Update( gameTime ))
                {
                    Delete( i );
                    --i;
                }
            }
        }
        public static void DeleteAll()
        {
        }
        public static void Delete( Shot Shot ) {
        }

        
        /// <summary>
        /// index is a position in the live range, not a pool slot. The deleted slot is swapped to
        /// ShotMax − 1 before the range shrinks, so the next Add reuses it; the order of the live
        /// shots changes.
        /// </summary>
        public static void Delete( int index ) {
            int deleted = indexs[index];
            indexs[ index ] = indexs[ ShotMax - 1 ];
            indexs[ ShotMax - 1 ] = deleted;
            --ShotMax;
        }

        public static void Deletes() { }

        /// <summary>
        /// Runs two passes: hero-owned shots against every figure in MainGame.EnemyList, which also
        /// holds TARU figures, then enemy-owned shots against the hero. A hit needs delay ≤ 0, a
        /// horizontal distance below the shot's length and a height difference under 2. Hits don't
        /// delete the shot, so it can hit again on later updates; the receiver's GetDamage decides
        /// whether that counts.
        /// </summary>
        public static void HitCheckPunch()
        {
            {
                for ( int i = 0; i < ShotMax; ++i )
                {
                    if (Shots[indexs[i]].delay <= 0 && Shots[indexs[i]].shot_owner == Shot.SHOT_OWNER.HERO)
                    {
                        //敵配列を参照
                        foreach (Figure figure in MainGame.EnemyList)
                        {
                            Vector3 v = Shots[indexs[i]].pos - figure.pos;
                            v.Y = 0.0f;
                            if ( v.Length() < Shots[indexs[i]].length && Math.Abs(Shots[indexs[i]].pos.Y - figure.pos.Y) < 2.0f )
                            {
                                // 弾の当たり判定詳細
                                figure.GetDamage(Shots[indexs[i]]);
                            }

                        }

                    }
                }
            }
            {
                for (int i = 0; i < ShotMax; ++i)
                {
                    if (Shots[indexs[i]].delay <= 0 && Shots[indexs[i]].shot_owner == Shot.SHOT_OWNER.ENEMY)
                    {
                        Vector3 v = Shots[indexs[i]].pos - MainGame.Hero.pos;
                        v.Y = 0.0f;
                        if (v.Length() < Shots[indexs[i]].length && Math.Abs(Shots[indexs[i]].pos.Y - MainGame.Hero.pos.Y) < 2.0f)
                        {
                            // 弾の当たり判定詳細

                            MainGame.Hero.GetDamage(Shots[indexs[i]]);
                        }
                    }
                }
            }
        }

        //敵がふっとぶ時のタルとの当たり判定
        public static void HitCheckEnemyFuttobiTaru()
        {
            // Each enemy in DAMAGE_FUTTOBI damages every TARU figure within 1.0 horizontally and
            // 2.0 vertically, on every update the overlap lasts.
            foreach (Figure figure in MainGame.EnemyList)
            {
                //敵のみ行う
                if (figure.type == Figure.FIGURE_TYPE.ENEMY)
                {
                    Enemy enemy = (Enemy)figure;
                    if (enemy.state != Enemy.ENEMY_STATE.DAMAGE_FUTTOBI)
                    {
                        continue;
                    }

                    foreach (Figure figure1 in MainGame.EnemyList)
                    {
                        //タルのみ行う
                        if (figure1.type == Figure.FIGURE_TYPE.TARU)
                        {
                            Taru taru = (Taru)figure1;

                            Vector3 v = enemy.pos - taru.pos;
                            v.Y = 0.0f;
                            if ( v.Length() < 1.0f && Math.Abs(enemy.pos.Y - taru.pos.Y) < 2.0f )
                            {
                                // 当たり判定詳細
                                taru.GetDamage(enemy);
                            }
                        }
                    }
                }
            }
        }

        //敵がふっとぶ時の判定
        public static void HitCheckEnemyFuttobiEnemy()
        {
            // A flying enemy damages other enemies within 0.5 units. Targets already flying or
            // getting up are skipped, and figure != figure1 stops an enemy from hitting itself.
            foreach (Figure figure in MainGame.EnemyList)
            {
                //敵のみ行う
                if (figure.type == Figure.FIGURE_TYPE.ENEMY)
                {
                    Enemy enemy = (Enemy)figure;
                    if (enemy.state != Enemy.ENEMY_STATE.DAMAGE_FUTTOBI)
                    {
                        continue;
                    }

                    foreach (Figure figure1 in MainGame.EnemyList)
                    {
                        //敵のみ行う
                        if (figure1.type == Figure.FIGURE_TYPE.ENEMY && figure != figure1)
                        {
                            Enemy enemy1 = (Enemy)figure1;
                            if (enemy1.state == Enemy.ENEMY_STATE.DAMAGE_FUTTOBI || enemy1.state == Enemy.ENEMY_STATE.DAMAGE_KAIFUKU)
                            {
                                continue;
                            }

                            Vector3 v = enemy.pos - enemy1.pos;
                            v.Y = 0.0f;
                            if ( v.Length() < 0.5f && Math.Abs(enemy.pos.Y - enemy1.pos.Y) < 2.0f )
                            {
                                enemy1.GetDamage(enemy);
                            }
                        }
                    }
                }
            }
        }

        //ヒーローがふっとぶ時のタルとの当たり判定
        public static void HitCheckHeroFuttobiTaru()
        {
            //ふっとび中以外なら判定なし
            if (MainGame.Hero.state != Hero.HERO_STATE.DAMAGE_FUTTOBI)
            {
                return;
            }

            // Runs only while the hero is knocked flying: each TARU figure within 1.0 horizontally
            // and 2.0 vertically gets GetDamage with the hero as the source.
            foreach (Figure figure1 in MainGame.EnemyList)
            {
                //タルのみ行う
                if (figure1.type == Figure.FIGURE_TYPE.TARU)
                {
                    Taru taru = (Taru)figure1;

                    Vector3 v = MainGame.Hero.pos - taru.pos;
                    v.Y = 0.0f;
                    if ( v.Length() < 1.0f && Math.Abs(MainGame.Hero.pos.Y - taru.pos.Y) < 2.0f )
                    {
                        // 当たり判定詳細
                        taru.GetDamage(MainGame.Hero);
                    }
                }
            }
        }

    }
}
