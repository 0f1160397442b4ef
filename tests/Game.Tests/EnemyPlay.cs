/*
 * Plays enemies in generated rooms through the booted host. Location boots a run and restarts it
 * into a scene. ForestRoom also puts the traps away and places the room's first boar at a set
 * distance from the player. Hit deals the player's real damage to an enemy, one frame at a time,
 * until a target health. The tests advance game time and then check enemy states, the player's
 * health, loot and the room's exit. Other enemies are turned off where a test must measure only
 * one attacker's damage.
 */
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
        /// <summary>A run's first forest room with its player, its traps put away; the room's first boar is put the given distance
        /// right of the player.</summary>
        private static (PlayerStateBehaviour player, Boar boar) ForestRoom(float distance)
        {
            var player = Location("ForestGeneration");
            // With the traps put away, any damage to the player in these tests comes from the
            // boar.
            TrapPlay.PutAway();
            // The first boar among the enemies that the room's graph manager holds.
            var boar = Object.FindObjectOfType<MapGraphManager>().Enemies.OfType<Boar>().First();
            boar.transform.position = player.transform.position + Vector3.right * distance;
            return (player, boar);
        }

        /// <summary>A run that starts at the location given; its player.</summary>
        private static PlayerStateBehaviour Location(string scene)
        {
            Host.Program.Boot(Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName()));
            Engine.Step(2);
            // The restart goes straight to the scene given, and 60 frames let the room be
            // generated.
            ProjectContext.Instance.Container.Resolve<LocationManager>().RestartTo(scene);
            Engine.Step(60);
            return ProjectContext.Instance.Container.Resolve<PlayersManager>().Player;
        }

        /// <summary>The player hits the enemy until its health is down to the value given (a hundred hits at most).</summary>
        internal static void Hit(PlayerStateBehaviour player, EnemyStateBehaviour enemy, float health)
        {
            // Stops once health is at or below the target, or after 100 hits, so an enemy that is
            // not hurt cannot loop forever.
            for (int i = 0; i < 100 && enemy.StatsManager.Health.Value > health; i++)
            {
                // Each hit is the player's own damage data aimed at the enemy. A frame follows so
                // the enemy reacts.
                enemy.DealDamage(player.StatsManager.GetDamageData(Color.white, player.transform.position, true, enemy));
                Engine.Step(1);
            }
        }

        [Fact]
        public void AnEnemyChasesAndHitsThePlayer()
        {
            var (player, boar) = ForestRoom(5f);
            var start = boar.transform.position;
            // After half a second the boar is walking and has come nearer.
            Engine.Advance(0.5f);
            Assert.Equal("Walking", boar.CurrentState.Value.Id);
            Assert.True(Vector3.Distance(boar.transform.position, player.transform.position) < Vector3.Distance(start, player.transform.position));
            // 3 more seconds let it reach the player and hit.
            Engine.Advance(3f);
            Assert.True(player.StatsManagerPlayer.Health.Value < player.StatsManagerPlayer.Health.MaxValue.Value);
        }

        [Fact]
        public void AKilledEnemyGivesExperienceAndDropsItsCoins()
        {
            var (player, boar) = ForestRoom(2.5f);
            var ui = Object.FindObjectOfType<UIManager>();
            Hit(player, boar, 0f);
            Engine.Advance(1.5f);
            Assert.IsType<DeathStateAI>(boar.CurrentState.Value);
            // Experience is 100 for each enemy level. For example, a level-2 boar gives 200.
            Assert.Equal(100 * boar.StatsManager.Level.Value, ui.CurrentExperiencePoints.Value);
            // A single coin pile lands within 1 unit of the body.
            var coins = Object.FindObjectsOfType<ScoreLoot>().Single();
            Assert.True(Vector3.Distance(coins.transform.position, boar.transform.position) < 1f);
            player.transform.position = coins.transform.position; // the player walks over the coins
            Engine.Step(2);
            Assert.Equal(25, player.StatsManagerPlayer.Score.Value);
        }

        [Fact]
        public void AKilledEnemyDropsAnArtifactAtTheBlessingsChance()
        {
            var (player, boar) = ForestRoom(0.5f);
            // Adding 100 to the chance makes this kill drop the artifact.
            player.BlessingsManager.ArtifactFromMonsterChence.AddModifier(new Models.ModifiableValueData(GetType(), 100f, Models.ModifiableValueData.ModifierType.Sum), false);
            Hit(player, boar, 0f);
            Engine.Advance(1.5f);
            var artifact = Object.FindObjectsOfType<ArtifactItem>().Single();
            // The artifact lands farther from the player than the boar.
            Assert.True(Vector3.Distance(artifact.transform.position, player.transform.position) > Vector3.Distance(boar.transform.position, player.transform.position));
            Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions));
        }

        [Fact]
        public void AnArchersArrowFliesToThePlayerAndHurtsIt()
        {
            var player = Location("SwampGeneration");
            var archer = Object.FindObjectsOfType<PechenegArcher>().First();
            // Every enemy but the archer is turned off, so only its arrows can hurt the player.
            foreach (var enemy in Object.FindObjectsOfType<EnemyStateBehaviour>().Where(e => e != archer)) enemy.gameObject.SetActive(false);
            archer.transform.position = player.transform.position + Vector3.right * 5f;
            Engine.Advance(5f);
            Assert.True(Vector3.Distance(archer.transform.position, player.transform.position) > 2f); // it shoots from afar
            Assert.True(player.StatsManagerPlayer.Health.Value < player.StatsManagerPlayer.Health.MaxValue.Value);
            Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions));
        }

        [Fact]
        public void AFlySwarmStopsHurtingThePlayerWhoLeftIt()
        {
            var player = Location("SwampGeneration");
            // The true argument also finds inactive callers, so the caller is turned on below.
            var caller = Object.FindObjectsOfType<FlyCaller>(true).First();
            foreach (var enemy in Object.FindObjectsOfType<EnemyStateBehaviour>().Where(e => e != caller)) enemy.gameObject.SetActive(false);
            caller.gameObject.SetActive(true);
            // The caller is moved 30 units away, so only the swarm it spawns can hurt the player.
            caller.transform.position = player.transform.position + Vector3.left * 30f;
            // The swarm is spawned on the player from the caller's own pool.
            caller.GetComponent<GameObjectContext>().Container.Resolve<RiseOfFlyes.Pool>().Spawn(player.transform.position, caller.gameObject);
            Engine.Advance(1f);
            var health = player.StatsManagerPlayer.Health.Value;
            Assert.True(health < player.StatsManagerPlayer.Health.MaxValue.Value);

            // Moving 5 units out of the swarm stops the damage, so health stays the same over 2
            // seconds.
            player.transform.position += Vector3.right * 5f;
            Engine.Advance(2f);
            Assert.Equal(health, player.StatsManagerPlayer.Health.Value);
        }

        [Fact]
        public void TheEliteWavesStartInTheRoomsMiddleAndEndWithTheExitOpen()
        {
            var player = Location("ForestEliteLocation");
            // The room's only exit stays disabled until the waves end.
            var exit = Object.FindObjectOfType<MapGraphManager>().ExitPrefabs.Single();
            Assert.False(exit.enabled);
            // The player is put on the trigger that starts the waves.
            player.transform.position = Object.FindObjectsOfType<Collider2D>().Single(c => c.name == "Start Waves Trigger").transform.position;
            Engine.Advance(1.5f);
            for (int wave = 0; wave < 3; wave++) // the three waves (waveCount): the first and the two that the kills bring
            {
                // Only living enemies are counted, so those killed in earlier waves are left out.
                var enemies = Object.FindObjectsOfType<EnemyStateBehaviour>().Where(e => e.StatsManager.Health.Value > 0).ToArray();
                Assert.Equal(3, enemies.Length);
                Assert.All(enemies, e => Assert.True(e.EffectManager.Contains(typeof(Effects.Concrete.ShieldEffect))));
                foreach (var enemy in enemies) Hit(player, enemy, 0f);
                Engine.Advance(1.5f);
            }
            Assert.True(exit.enabled);
        }

        [Fact]
        public void TheBearsFightStartsAtItsTriggerChangesPhaseAtHalfHealthAndEndsWithItsLootAndTheExitOpen()
        {
            var player = Location("ForestBossLocation");
            var bear = Object.FindObjectOfType<Bear>();
            var exit = Object.FindObjectOfType<MapGraphManager>().ExitPrefabs.Single();
            Engine.Advance(1f);
            // Before its trigger, the bear idles and the exit is hidden.
            Assert.Same(bear.IdleState, bear.CurrentState.Value);
            Assert.False(exit.gameObject.activeSelf);

            player.transform.position = Object.FindObjectOfType<Actors.Enemies.Bosses.StartBattleTrigger>().transform.position;
            Engine.Advance(2f);
            // At the trigger, the bear targets the player and leaves idle.
            Assert.Same(player.transform, bear.Target.Value);
            Assert.NotSame(bear.IdleState, bear.CurrentState.Value);

            // At half health the bear enters its phase state.
            Hit(player, bear, bear.StatsManager.Health.MaxValue.Value / 2);
            Engine.Step(2);
            Assert.Same(bear.PhaseState, bear.CurrentState.Value);

            // Killed, the bear drops one coin pile and the exit shows.
            Hit(player, bear, 0f);
            Engine.Advance(1.5f);
            Assert.Same(bear.DeathState, bear.CurrentState.Value);
            Assert.Single(Object.FindObjectsOfType<ScoreLoot>());
            Assert.True(exit.gameObject.activeSelf);
            player.transform.position = exit.transform.position; // the player leaves the room by its exit
            Engine.Advance(1.5f);
            // The action is held at the exit, and 120 frames let the base scene load.
            PlayerPlay.Hold("Player/Action", 1);
            Engine.Step(120);
            Assert.Equal("ForestBase", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }
    }
}
