using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The player classes in the forest's first room, from the keys a player presses.</summary>
    public class PlayerCombatTests
    {
        [Fact]
        public void AClassWalksAndDashesSpendingStamina()
        {
            var player = PlayerPlay.ToForest("Rogue");
            var start = player.transform.position.x;
            PlayerPlay.Hold("Player/Right", 20);
            Assert.Equal("Walking", player.CurrentState.Value.Id);
            var stamina = player.StatsManagerPlayer.Stamina.Value;
            PlayerPlay.Hold("Player/Dash", 1);
            StandIn.Engine.Step();
            Assert.Equal("Dash", player.CurrentState.Value.Id);
            Assert.Equal(stamina - 1, player.StatsManagerPlayer.Stamina.Value);
            Assert.True(player.transform.position.x > start + 1);
        }

        [Fact]
        public void AChargedSwingHurtsAnEnemyInFront()
        {
            var player = PlayerPlay.ToForest("Warrior");
            var enemy = PlayerPlay.EnemyAhead(1f);
            PlayerPlay.Hold("Player/Attack", 40);
            StandIn.Engine.Step(40);
            Assert.True(enemy.StatsManager.Health.Value < enemy.StatsManager.Health.MaxValue.Value);
        }

        [Fact]
        public void AnArrowHurtsAnEnemy()
        {
            var player = PlayerPlay.ToForest("Archer");
            var enemy = PlayerPlay.EnemyAhead(3f);
            PlayerPlay.Hold("Player/Attack", 40);
            StandIn.Engine.Step(60);
            Assert.True(enemy.StatsManager.Health.Value < enemy.StatsManager.Health.MaxValue.Value);
        }

        [Fact]
        public void AnUltimateGoesOff()
        {
            var player = PlayerPlay.ToForest("Knight");
            PlayerPlay.Hold("Player/Attack2", 5);
            Assert.Equal("HummerUltimate", player.CurrentState.Value.Id);
        }
    }
}
