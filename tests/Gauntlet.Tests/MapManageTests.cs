/*
 * Tests of the stage loader: the heights HeightCheck finds on the stage ground, and the figures a
 * stage places.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace Gauntlet.Tests.Game
{
    public class MapManageTests
    {
        [Fact]
        public void HeightCheckFindsGroundBlockAndEdge()
        {
            GameHarness.Run(game =>
            {
                // The MapManage object is dropped. HeightCheck is static and reads what the
                // constructor loaded for map 1.
                new MapManage(1);
                Vector3 normal;
                // The flat ground gives height 0 with an upward normal. At (10, 0, 10) the height
                // is 1, and off the map at (100, 0, 100) it is 1000 with Vector3.Up.
                Assert.Equal(0f, MapManage.HeightCheck(new Vector3(-5, 3, 7), out normal), 3);
                Assert.Equal(1f, normal.Y, 3);
                Assert.Equal(1f, MapManage.HeightCheck(new Vector3(10, 0, 10), out normal), 3);
                Assert.Equal(1000f, MapManage.HeightCheck(new Vector3(100, 0, 100), out normal));
                Assert.Equal(Vector3.Up, normal);
            });
        }

        [Fact]
        public void EachMapPlacesEnemiesAndOneBoss()
        {
            GameHarness.Run(game =>
            {
                for (int map = 1; map <= 6; map++)
                {
                    // The figure lists are static, so they are cleared before each map is loaded
                    // to count only that map's figures.
                    FigureManage.DeleteAll();
                    MainGame.EnemyList.Clear();
                    new MapManage(map);
                    Enemy[] enemies = MainGame.EnemyList.OfType<Enemy>().ToArray();
                    // Each of maps 1 to 6 must place more than four ordinary enemies, exactly one
                    // boss (boss_num 1) and at least one Taru.
                    Assert.True(enemies.Count(e => !e.boss_flag) > 4);
                    Assert.Single(enemies, e => e.boss_flag);
                    Assert.Equal(1, MapManage.boss_num);
                    Assert.Contains(MainGame.EnemyList, f => f is Taru);
                }
            });
        }
    }
}
