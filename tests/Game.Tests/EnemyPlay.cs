using System.IO;
using System.Linq;
using Managers;
using StandIn;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>The forest's first room's enemies as the host makes them: they chase and hit the player, and die into loot.</summary>
    public class EnemyPlay
    {
        /// <summary>A run's first forest room with its player; the room's first boar is put the given distance right of the player.</summary>
        private static (PlayerStateBehaviour player, Boar boar) ForestRoom(float distance)
        {
            Host.Program.Boot(Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName()));
            Engine.Step(2);
            ProjectContext.Instance.Container.Resolve<LocationManager>().RestartTo("ForestGeneration");
            Engine.Step(60);
            var player = ProjectContext.Instance.Container.Resolve<PlayersManager>().Player;
            var boar = Object.FindObjectOfType<MapGraphManager>().Enemies.OfType<Boar>().First();
            boar.transform.position = player.transform.position + Vector3.right * distance;
            return (player, boar);
        }

        [Fact]
        public void AnEnemyChasesAndHitsThePlayer()
        {
            var (player, boar) = ForestRoom(5f);
            var start = boar.transform.position;
            Engine.Advance(0.5f);
            Assert.Equal("Walking", boar.CurrentState.Value.Id);
            Assert.True(Vector3.Distance(boar.transform.position, player.transform.position) < Vector3.Distance(start, player.transform.position));
            Engine.Advance(3f);
            Assert.True(player.StatsManagerPlayer.Health.Value < player.StatsManagerPlayer.Health.MaxValue.Value);
        }

        [Fact]
        public void AKilledEnemyGivesExperienceAndDropsItsCoins()
        {
            var (player, boar) = ForestRoom(2.5f);
            var ui = Object.FindObjectOfType<UIManager>();
            while (boar.StatsManager.Health.Value > 0)
            {
                boar.DealDamage(player.StatsManager.GetDamageData(Color.white, player.transform.position, true, boar));
                Engine.Step(1);
            }
            Engine.Advance(1.5f);
            Assert.IsType<DeathStateAI>(boar.CurrentState.Value);
            Assert.Equal(100 * boar.StatsManager.Level.Value, ui.CurrentExperiencePoints.Value);
            var coins = Object.FindObjectsOfType<ScoreLoot>().Single();
            Assert.True(Vector3.Distance(coins.transform.position, boar.transform.position) < 1f);
            player.transform.position = coins.transform.position; // the player walks over the coins
            Engine.Step(2);
            Assert.Equal(25, player.StatsManagerPlayer.Score.Value);
        }
    }
}
