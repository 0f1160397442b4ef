using System.Linq;
using Managers;
using StandIn;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>The rooms' traps, as each region's graph lays them: the player (and an enemy) walking into one is hurt by its rule.</summary>
    public class TrapPlay
    {
        private static PlayerStateBehaviour Player => PlayerPlay.Player;
        private static float Health => Player.StatsManager.Health.Value;

        /// <summary>A new game's run in the region given, its first room's enemies put away and the player a second on its start;
        /// the first trap of type T that the room's graph laid.</summary>
        private static T Laid<T>(string scene) where T : Component
        {
            // Enemies are put away after the region is built so that only the trap can hurt the
            // player.
            EconomyPlay.Hub();
            ProjectContext.Instance.Container.Resolve<LocationManager>().RestartTo(scene);
            Engine.Step(200);
            foreach (var enemy in Object.FindObjectsOfType<EnemyStateBehaviour>()) enemy.gameObject.SetActive(false);
            Engine.Step(60);
            // First throws if the room's graph laid no trap of this type.
            return Object.FindObjectsOfType<T>().First();
        }

        /// <summary>The room's traps put away, for the tests of other jobs in a room.</summary>
        internal static void PutAway()
        {
            // TemperatureTrap is searched for on its own, apart from Trap, so both kinds are put
            // away.
            foreach (var trap in Object.FindObjectsOfType<Trap>()) trap.gameObject.SetActive(false);
            foreach (var trap in Object.FindObjectsOfType<TemperatureTrap>()) trap.gameObject.SetActive(false);
        }

        /// <summary>The player steps to the trap's place (and the offset given); its health before.</summary>
        private static float WalkInto(Component trap, Vector3 offset = default)
        {
            // Health is read before the move, so any hurt from stepping in shows as a drop from
            // this value.
            var health = Health;
            Player.transform.position = trap.transform.position + offset;
            return health;
        }

        [Fact]
        public void AThornHurtsThePlayerAsItStepsIn()
        {
            var health = WalkInto(Laid<Thorn>("ForestGeneration"));
            Engine.Step(2);
            Assert.Equal(health - 15f, Health);
        }

        [Fact]
        public void AThornIsGoneAfterItsThirdStepEvenIfTheLastOneHurtNoOne()
        {
            var thorn = Laid<Thorn>("ForestGeneration");
            // Two steps in and out, each out step five units to the right and sixty frames long,
            // so each counts as its own step.
            for (int step = 0; step < 2; step++)
            {
                WalkInto(thorn);
                Engine.Step(60);
                WalkInto(thorn, Vector3.right * 5f);
                Engine.Step(60);
            }
            PlayerPlay.Hold("Player/Dash", 1);
            Engine.Step();
            // The third step, taken in a dash, hurts no one and still uses up the thorn.
            WalkInto(thorn); // a dash takes no damage
            Engine.Step(2);
            // The == null test uses Unity's equality, which is true for a destroyed object.
            Assert.True(thorn == null);
        }

        [Fact]
        public void AMushroomSteppedOnExplodesUnderThePlayerOneAndAHalfSecondsLater()
        {
            var health = WalkInto(Laid<Mushroom>("SwampGeneration"));
            // Still unhurt after sixty frames; by a hundred the explosion's 10 has landed.
            Engine.Step(60);
            Assert.Equal(health, Health);
            Engine.Step(40);
            Assert.Equal(health - 10f, Health);
        }

        [Fact]
        public void AWallTrapShootsAnArrowDownAtThePlayerBelowIt()
        {
            // Three units below the wall trap, where its arrow is shot.
            var health = WalkInto(Laid<WallTrap>("CastleGeneration"), Vector3.down * 3f);
            Engine.Step(90);
            Assert.Equal(health - 5f, Health); // the arrow takes the enemies' stats
        }

        [Fact]
        public void AHotGroundSetsThePlayerStandingInItOnFire()
        {
            var health = WalkInto(Laid<TemperatureTrap>("WastelandGeneration"));
            Engine.Step(120);
            Assert.True(Player.EffectManager.EffectDict.ContainsKey(typeof(Effects.Concrete.FireEffect).FullName), string.Join("\n", Engine.Exceptions));
            Engine.Step(120);
            Assert.True(Health < health);
        }

        [Fact]
        public void ALavaTrapThrowsLavaWhereThePlayerNearItStands()
        {
            var health = WalkInto(Laid<LavaTrap>("WastelandGeneration"), Vector3.right * 2f);
            Engine.Step(4 * 60);
            Assert.Equal(health - 10f, Health);
        }

        [Fact]
        public void AFloorTrapsSpikesHurtThePlayerAndTheEnemyOnIt()
        {
            var trap = Laid<FloorTrap>("CastleGeneration");
            // The true includes inactive objects, so this finds an enemy that Laid put away.
            var enemy = Object.FindObjectsOfType<EnemyStateBehaviour>(true).First();
            enemy.gameObject.SetActive(true);
            enemy.transform.position = trap.transform.position;
            var health = WalkInto(trap);
            Engine.Step(40);
            Assert.Equal(health - 20f, Health);
            // The enemy's health after the spikes is 10.
            Assert.Equal(10f, enemy.StatsManager.Health.Value);
        }
    }
}
