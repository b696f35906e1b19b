/*
 * A stage: the start picture and music, the hero's moves and the camera, attacks on
 * enemies, grabbing and throwing, enemies hurting the hero, barrels, defeats and the boss; then
 * the hit checks of ShotManage and the figure list of FigureManage that these rest on.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static Gauntlet.Tests.GameHarness;

namespace Gauntlet.Tests.Game
{
    /// <summary>
    /// Tests enter a stage and then either play it through keys and frames or call ShotManage and
    /// FigureManage directly on figures placed beside the hero.
    /// </summary>
    public class StageTests
    {
        static Hero H => MainGame.Hero;

        // Steps the hero once to the left, where the first Thug's walk target lies; gives the way he now faces.
        static Vector3 Face()
        {
            Vector3 p = H.pos;
            Hold(Keys.Left); Frames(1); Hold(); Frames(1);
            // Zeroing Y keeps only the ground direction, so figures placed with Put stay at the
            // hero's height.
            Vector3 d = H.pos - p;
            d.Y = 0;
            return Vector3.Normalize(d);
        }

        static T Put<T>(T f, Vector3 d, float dist) where T : Figure
        {
            // Places the figure dist units from the hero along d and returns the same figure so a
            // call can also pick it.
            f.pos = H.pos + d * dist;
            return f;
        }

        /// <summary>
        /// The first Enemy1 in EnemyList. First throws if the stage has none.
        /// </summary>
        static Enemy1 Thug => MainGame.EnemyList.OfType<Enemy1>().First();

        static void AddShot(Shot.SHOT_OWNER owner, Shot.SHOT_TYPE type, Vector3 pos, Vector3 v, int delay = 0)
        {
            // Fills the shared ShotManage.shot template and passes it by ref to Add. age is delay
            // + 2, reach is 0.5 and power is 40, matching the 40-point drops checked below.
            Shot s = ShotManage.shot;
            s.shot_owner = owner; s.shot_type = type; s.pos = pos; s.vpos = v;
            s.delay = delay; s.age = delay + 2; s.length = 0.5f; s.power = 40;
            ShotManage.Add(ref ShotManage.shot);
        }

        [Fact]
        public void StageStartsThenHeroWalksDashesJumpsAndCameraTurns()
        {
            Run(game =>
            {
                EnterStage(false);
                // The opening wait lasts 180 frames with no music; the stage and its music begin
                // on the last of them.
                Frames(179, false);
                Assert.Equal(MainGame.MAINGAME_STATE.START_WAIT, MainGame.state);
                Assert.Null(MyGame.BGMCue);
                Frames(1);
                Assert.Equal(MainGame.MAINGAME_STATE.MAIN_GAME, MainGame.state);
                Assert.Equal("motome", MyGame.BGMCue.Name);
                Assert.True(MyGame.BGMCue.IsPlaying);
                Assert.Equal(0, MainGame.score);
                // The hero meter starts full at 300 out of 300, with display_time at -1.
                Assert.Equal(new[] { 300, 300, -1 }, new[] { MainGame.hero_meter.meter_max, MainGame.hero_meter.meter_length, MainGame.hero_meter.display_time });

                Func<Keys[], float> move = keys =>
                {
                    Vector3 p = H.pos;
                    // Holds the keys for 10 frames, releases them and lets one frame settle, then
                    // returns the straight-line distance moved.
                    Hold(keys); Frames(10); Hold(); Frames(1);
                    return (H.pos - p).Length();
                };
                float walk = move(new[] { Keys.Right }), dash = move(new[] { Keys.Right, Keys.LeftShift });
                // Dashing with LeftShift held must cover more than twice the walking distance.
                Assert.True(walk > 0.3f && dash > 2 * walk, walk + " " + dash);

                float ground = H.pos.Y;
                Press(Keys.A);
                Assert.Equal(Hero.HERO_STATE.JUMP, H.state);
                Frames(8);
                Assert.True(H.pos.Y > ground + 0.5f);
                // Landing returns the hero to STOP at exactly the starting height.
                Until(() => H.state == Hero.HERO_STATE.STOP, 60);
                Assert.Equal(ground, H.pos.Y);

                Hold(Keys.L, Keys.I); Frames(5); Hold(); Frames(1);
                Assert.True(MyGame.cameraRotation < 45 - 10 && MyGame.cameraArc < -31 - 10);
                Hold(Keys.J, Keys.K); Frames(60); Hold(); Frames(1);
                Assert.True(MyGame.cameraRotation > 45);
                // After 60 frames of J and K the arc reads exactly -10, so it stops at that bound
                // while rotation passes 45.
                Assert.Equal(-10f, MyGame.cameraArc);
            });
        }

        [Fact]
        public void PunchKickSpecialAndJumpKickHurtEnemy()
        {
            Run(game =>
            {
                EnterStage();
                Vector3 d = Face();
                Enemy1 e = Put(Thug, d, 0.6f);
                Press(Keys.X);
                // The Thug starts with 500 life, so a punch takes 40 and leaves 460. The enemy
                // meter follows it.
                Assert.Equal(460, e.life);
                Assert.Equal(Enemy.ENEMY_STATE.DAMAGE_SMALL, e.state);
                Assert.Equal("Thug", MainGame.enemy_meter.name);
                Assert.Same(game.Content.Load<Texture2D>("texture\\enemyface"), MainGame.enemy_meter.face_tex);
                Assert.Equal(460, MainGame.enemy_meter.meter_length);
                Assert.True(MainGame.enemy_meter.display_time > 0);

                // Waits until both are idle again, because hits move the Thug; it is then put back
                // in reach.
                Until(() => H.state == Hero.HERO_STATE.STOP && e.state == Enemy.ENEMY_STATE.WALK, 120);
                Put(e, d, 0.6f);
                Press(Keys.Y);
                Until(() => e.state == Enemy.ENEMY_STATE.DAMAGE_FUTTOBI, 20);
                // The kick does 75 damage, 460→385, and knocks the Thug more than 1 unit further
                // along d by the time it recovers.
                Assert.Equal(385, e.life);
                Until(() => e.state == Enemy.ENEMY_STATE.DAMAGE_KAIFUKU, 120);
                Assert.True(Vector3.Dot(e.pos - H.pos, d) > 1f);

                Until(() => H.state == Hero.HERO_STATE.STOP && e.state == Enemy.ENEMY_STATE.WALK, 200);
                Put(e, d, 0.6f);
                Press(Keys.B);
                // The special costs the hero 25 life, 300→275, and does 125 damage, 385→260.
                Assert.Equal(275, H.life);
                Assert.Equal(275, MainGame.hero_meter.meter_length);
                Assert.Equal(Enemy.ENEMY_STATE.DAMAGE_FUTTOBI, e.state);
                Assert.Equal(260, e.life);

                Until(() => H.state == Hero.HERO_STATE.STOP && e.state == Enemy.ENEMY_STATE.WALK, 200);
                Put(e, d, 0.6f);
                Press(Keys.A);
                // Y pressed during the jump gives a jump kick that knocks the Thug down and hurts
                // it.
                Press(Keys.Y);
                Assert.Equal(Hero.HERO_STATE.JUMP_KICK, H.state);
                Assert.Equal(Enemy.ENEMY_STATE.DAMAGE_FUTTOBI, e.state);
                Assert.True(e.life < 260);
            });
        }

        [Fact]
        public void WalkingIntoEnemyGrabsItAndAttackKeyThrowsIt()
        {
            Run(game =>
            {
                EnterStage();
                Vector3 d = Face();
                Enemy1 e = Put(Thug, d, 0.6f);
                Hold(Keys.Left);
                // Walking into the Thug grabs it; while the hero walks with it, it is held 0.35
                // units away, checked to two decimals.
                Until(() => e.state == Enemy.ENEMY_STATE.TSUKAMARE, 20);
                Frames(10);
                Assert.Equal(Hero.HERO_STATE.TSUKAMI_WALK, H.state);
                Assert.Equal(0.35f, (e.pos - H.pos).Length(), 2);
                Hold();
                Press(Keys.X);
                Assert.Equal(Hero.HERO_STATE.NAGE, H.state);
                Assert.Equal(Enemy.ENEMY_STATE.DAMAGE_FUTTOBI, e.state);
                // Throwing does 50 damage, 500→450, and lands the Thug more than 1.5 units away.
                Assert.Equal(450, e.life);
                Until(() => e.state == Enemy.ENEMY_STATE.DAMAGE_KAIFUKU, 120);
                Assert.True((e.pos - H.pos).Length() > 1.5f);
            });
        }

        [Fact]
        public void EnemiesCloseInAndHurtHeroWhoRevivesWhenDead()
        {
            Run(game =>
            {
                EnterStage();
                Enemy[] foes = MainGame.EnemyList.OfType<Enemy>().Where(f => !f.boss_flag).Take(4).ToArray();
                for (int i = 0; i < 4; i++)
                {
                    // Puts four non-boss foes 2.5 units from the hero at 90° steps: i = 0 gives
                    // +X, i = 1 gives +Z, and so on.
                    foes[i].pos = H.pos + 2.5f * new Vector3(MathF.Cos(i * MathF.PI / 2), 0, MathF.Sin(i * MathF.PI / 2));
                }
                // With life at 5, one hit is enough to bring it to 0.
                H.life = 5;
                Until(() => H.life == 0, 600);
                // By then at least one foe has come within 2 units.
                Assert.True(foes.Min(f => (f.pos - H.pos).Length()) < 2);
                Assert.Equal(0, MainGame.hero_meter.meter_length);
                Assert.Equal(Hero.HERO_STATE.DAMAGE_FUTTOBI, H.state);
                // The hero is refilled to 300 while muteki_time is still above zero.
                Until(() => H.life == 300, 300);
                Assert.True((int)typeof(Hero).GetField("muteki_time", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(H) > 0);
                Assert.Equal(300, MainGame.hero_meter.meter_length);
            });
        }

        [Fact]
        public void BarrelsBreakWhenHitOrFlownInto()
        {
            Run(game =>
            {
                EnterStage();
                Vector3 d = Face();
                Taru[] t = MainGame.EnemyList.OfType<Taru>().ToArray();
                Put(t[0], d, 0.4f);
                Press(Keys.X);
                // The punch breaks the Taru; it then sets delete_flag and leaves EnemyList.
                Assert.Equal(Taru.TARU_STATE.BROKEN, t[0].state);
                Until(() => t[0].delete_flag, 60);
                Assert.DoesNotContain(t[0], MainGame.EnemyList);

                Enemy1 e = Put(Thug, d, 0.6f);
                // The kick sends the Thug flying toward the Taru 1.8 units away, which breaks by
                // the time the Thug recovers.
                Put(t[1], d, 1.8f);
                Press(Keys.Y);
                Until(() => e.state == Enemy.ENEMY_STATE.DAMAGE_KAIFUKU, 120);
                Assert.Equal(Taru.TARU_STATE.BROKEN, t[1].state);

                Put(t[2], d, 1.5f);
                // An enemy-side BIG shot on the hero, moving 0.03 units per frame along d, knocks
                // him into the Taru placed 1.5 units away.
                AddShot(Shot.SHOT_OWNER.ENEMY, Shot.SHOT_TYPE.BIG, H.pos, d * 0.03f);
                Until(() => H.state == Hero.HERO_STATE.DAMAGE_KAIFUKU, 120);
                Assert.Equal(Taru.TARU_STATE.BROKEN, t[2].state);
            });
        }

        [Fact]
        public void DefeatsScoreAndBossWakesThenClearsStage()
        {
            Run(game =>
            {
                EnterStage();
                Vector3 d = Face();
                Enemy[] foes = MainGame.EnemyList.OfType<Enemy>().Where(f => !f.boss_flag).ToArray();
                Enemy boss = MainGame.EnemyList.OfType<Enemy>().Single(f => f.boss_flag);
                // Keeps only the first four non-boss foes; each removed one is both flagged and
                // taken out of EnemyList.
                foreach (Enemy f in foes.Skip(4))
                {
                    f.delete_flag = true;
                    MainGame.EnemyList.Remove(f);
                }
                Enemy e = Put(foes[0], d, 0.4f);
                // With 40 life, one 40-power punch defeats it.
                e.life = 40;
                Press(Keys.X);
                Until(() => e.delete_flag, 200);
                // That defeat scores 350. The boss music starts one frame later, even with three
                // foes still listed.
                Assert.Equal(350, MainGame.score);
                Assert.Equal("motome", MyGame.BGMCue.Name);
                Frames(1);
                Assert.Equal("boss", MyGame.BGMCue.Name);

                Until(() => boss.state == Enemy.ENEMY_STATE.WALK && H.state == Hero.HERO_STATE.STOP, 200);
                Put(boss, d, 0.4f);
                boss.life = 40;
                Press(Keys.X);
                Until(() => MainGame.state == MainGame.MAINGAME_STATE.END_WAIT, 200);
                // Defeating the boss raises the score by 1350 and starts the end wait. The 180th
                // frame of the wait leaves for Konyu.
                Assert.Equal(1700, MainGame.score);
                Frames(179, false);
                Assert.IsType<MainGame>(MyGame.MainSeq);
                Frames(1);
                Assert.IsType<Konyu>(MyGame.MainSeq);
            });
        }

        [Fact]
        public void HeroAndEnemyShotsHitOnlyOtherSideInReachAndHeight()
        {
            Run(game =>
            {
                EnterStage();
                Enemy1 e = Thug;
                // Puts the Thug 3 units along +X, away from the hero.
                e.pos = H.pos + new Vector3(3, 0, 0);
                ShotManage.Init();
                // None of these five shots may land. The first is 0.55 off sideways, the second
                // 2.1 up and the third still delayed; the fourth is a hero shot on the hero and
                // the fifth an enemy shot on its own side.
                AddShot(Shot.SHOT_OWNER.HERO, Shot.SHOT_TYPE.SMALL, e.pos + new Vector3(0, 0, 0.55f), Vector3.Zero);
                AddShot(Shot.SHOT_OWNER.HERO, Shot.SHOT_TYPE.SMALL, e.pos + new Vector3(0, 2.1f, 0), Vector3.Zero);
                AddShot(Shot.SHOT_OWNER.HERO, Shot.SHOT_TYPE.SMALL, e.pos, Vector3.Zero, 1);
                AddShot(Shot.SHOT_OWNER.HERO, Shot.SHOT_TYPE.SMALL, H.pos, Vector3.Zero);
                AddShot(Shot.SHOT_OWNER.ENEMY, Shot.SHOT_TYPE.SMALL, e.pos, Vector3.Zero);
                ShotManage.HitCheckPunch();
                Assert.Equal(new[] { 500, 300 }, new[] { e.life, H.life });

                ShotManage.Init();
                // Shots 0.45 off and 1.9 up do land, so the sideways reach lies between 0.45 and
                // 0.55 and the height between 1.9 and 2.1. Each takes off its power of 40.
                AddShot(Shot.SHOT_OWNER.HERO, Shot.SHOT_TYPE.SMALL, e.pos + new Vector3(0.45f, 1.9f, 0), Vector3.Zero);
                AddShot(Shot.SHOT_OWNER.ENEMY, Shot.SHOT_TYPE.SMALL, H.pos + new Vector3(0, 0, -0.45f), Vector3.Zero);
                ShotManage.HitCheckPunch();
                Assert.Equal(new[] { 460, 260 }, new[] { e.life, H.life });
                Assert.Equal(Hero.HERO_STATE.DAMAGE_SMALL, H.state);
            });
        }

        [Fact]
        public void FlyingFiguresBreakBarrelsAndFellEnemiesInReach()
        {
            Run(game =>
            {
                EnterStage();
                Enemy[] e = MainGame.EnemyList.OfType<Enemy>().Take(3).ToArray();
                Taru[] t = MainGame.EnemyList.OfType<Taru>().ToArray();
                Vector3 x = new Vector3(1, 0, 0);
                e[0].pos = t[0].pos + x * 0.5f;
                // A non-flying enemy 0.5 units away does not break the Taru.
                ShotManage.HitCheckEnemyFuttobiTaru();
                Assert.Equal(Taru.TARU_STATE.NORMAL, t[0].state);
                e[0].state = Enemy.ENEMY_STATE.DAMAGE_FUTTOBI;
                e[0].vpos = x * 0.03f;
                // While flying, it misses the Taru at 1.1 along X and at 2.1 above, and breaks it
                // at 0.9.
                e[0].pos = t[0].pos + x * 1.1f;
                ShotManage.HitCheckEnemyFuttobiTaru();
                e[0].pos = t[0].pos + new Vector3(0, 2.1f, 0);
                ShotManage.HitCheckEnemyFuttobiTaru();
                Assert.Equal(Taru.TARU_STATE.NORMAL, t[0].state);
                e[0].pos = t[0].pos + x * 0.9f;
                ShotManage.HitCheckEnemyFuttobiTaru();
                Assert.Equal(Taru.TARU_STATE.BROKEN, t[0].state);

                // e[1] at 0.55 is out of reach. e[2] at 0.45 is in DAMAGE_KAIFUKU, which the next
                // check passes over.
                e[1].pos = e[0].pos + x * 0.55f;
                e[2].pos = e[0].pos + x * 0.45f;
                e[2].state = Enemy.ENEMY_STATE.DAMAGE_KAIFUKU;
                ShotManage.HitCheckEnemyFuttobiEnemy();
                Assert.Equal(500, e[1].life);
                // Moved to 0.45, e[1] is hit by the flying e[0], losing 50 life and flying itself.
                e[1].pos = e[2].pos;
                ShotManage.HitCheckEnemyFuttobiEnemy();
                Assert.Equal(new[] { 450, 500 }, new[] { e[1].life, e[2].life });
                Assert.Equal(Enemy.ENEMY_STATE.DAMAGE_FUTTOBI, e[1].state);

                H.pos = t[1].pos + x * 0.9f;
                // At 0.9 the hero breaks the Taru only after he is set flying.
                ShotManage.HitCheckHeroFuttobiTaru();
                Assert.Equal(Taru.TARU_STATE.NORMAL, t[1].state);
                H.state = Hero.HERO_STATE.DAMAGE_FUTTOBI;
                H.vpos = x;
                ShotManage.HitCheckHeroFuttobiTaru();
                Assert.Equal(Taru.TARU_STATE.BROKEN, t[1].state);
            });
        }

        [Fact]
        public void DeletesDropsFlaggedFiguresAndCountsSkipBoss()
        {
            Run(game =>
            {
                EnterStage();
                // CountEnemy gives 7, leaving out the boss. Deleting three flagged foes leaves 4.
                Assert.Equal(7, FigureManage.CountEnemy());
                Enemy[] foes = MainGame.EnemyList.OfType<Enemy>().Where(f => !f.boss_flag).ToArray();
                foes[0].delete_flag = foes[1].delete_flag = foes[6].delete_flag = true;
                FigureManage.Deletes();
                Assert.Equal(4, FigureManage.CountEnemy());
                Vector3 p = H.pos;
                // The stage keeps running after Deletes: the hero still moves.
                Hold(Keys.Right); Frames(2);
                Assert.NotEqual(p, H.pos);
            });
        }
    }
}
