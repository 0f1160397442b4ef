using System.IO;
using System.Linq;
using Managers;
using StandIn;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>The run's locations as the host makes them: a run starts in the forest's first room, which its map graph lays out.</summary>
    public class LocationTests
    {
        [Fact]
        public void TheForestsFirstRoomGetsItsExitsAndItsEnemiesFromARun()
        {
            Host.Program.Boot(Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName()));
            Engine.Step(2);

            ProjectContext.Instance.Container.Resolve<LocationManager>().RestartTo("ForestGeneration");
            Engine.Step(60);
            var room = Object.FindObjectOfType<MapGraphManager>();

            // The project's map starts in a room two slots high (20 x 40), with exits on its left side and its top; at difficulty 1
            // the graph puts enemies on 1% of its cells (8), a camp's enemy and a mini boss.
            Assert.IsType<MapGraphForestManager>(room);
            Assert.Equal(new[] { new Vector2(0, 14), new Vector2(9, 39) }, room.ExitPrefabs.Select(exit => (Vector2)exit.transform.position));
            // Eight cell enemies, plus the camp's enemy and the mini boss, make 10.
            Assert.Equal(10, room.Enemies.Count);
            Assert.Contains(room.Enemies, enemy => enemy is Leshy);
            // After 2.5 s every enemy must have landed (isGroundedIndex above zero) and still be
            // alive.
            Engine.Advance(2.5f);
            Assert.All(room.Enemies, enemy => Assert.True(enemy.isGroundedIndex.Value > 0 && enemy.StatsManager.Health.Value > 0));
        }
    }
}
