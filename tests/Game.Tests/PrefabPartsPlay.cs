/*
 * Plays parts of the game's prefabs in the forest's first room, with each test starting its own
 * run through PlayerPlay.ToForest. WithArtifact starts that run and then has the player act on an
 * artifact item looked up by buff name; the trap and totem tests build on it. The tests move
 * objects, step the engine by frames or advance it by seconds, and then read stats, buffs or
 * active objects. Most failure messages print Engine.Exceptions.
 */
using System.Linq;
using Effects.Concrete;
using Managers;
using StandIn;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>The parts of the project's prefabs that the game reads, played in the forest's first room: the loot's magnet, the iron
    /// trap's taker, the fire totem, the effects' spheres.</summary>
    public class PrefabPartsPlay
    {
        /// <summary>
        /// Resolved on each access; scene-level factories come instead from the SceneContext that
        /// is found at call time.
        /// </summary>
        private static DiContainer Project => ProjectContext.Instance.Container;

        /// <summary>A Warrior in the forest's first room, holding the artifact of the buff given.</summary>
        private static PlayerStateBehaviour WithArtifact(string buff)
        {
            var player = PlayerPlay.ToForest("Warrior");
            // Artifacts is keyed by the buff's type name; acting on the created item is how the
            // player takes it, and the trap test then finds the buff in BuffManager.Buffs.
            EconomyPlay.ActOn(Object.FindObjectOfType<SceneContext>().Container.Resolve<ArtifactItem.Factory>().Create(Project.Resolve<ResourcesManager>().Artifacts[buff]));
            return player;
        }

        [Fact]
        public void CoinsArePulledToThePlayerWithinTheMagnetsRadius()
        {
            var player = PlayerPlay.ToForest("Warrior");
            var boar = PlayerPlay.EnemyAhead(4f);
            EnemyPlay.Hit(player, boar, 0f);
            Engine.Advance(1.5f);
            // Single throws unless the hit left exactly one ScoreLoot after the 1.5 s advance.
            var coins = Object.FindObjectsOfType<ScoreLoot>().Single();
            player.transform.position = coins.transform.position + Vector3.right * 2.5f; // beyond the magnet's 1 unit
            Engine.Advance(1f);
            // A score of 0 shows that nothing was collected from 2.5 units away.
            Assert.Equal(0, player.StatsManagerPlayer.Score.Value);

            // as GetEXPRadiusTalent does: the radius 4
            player.StatsManagerPlayer.ExpMagnetRadius.AddModifier(new Models.ModifiableValueData(GetType(), 3f, Models.ModifiableValueData.ModifierType.Sum));
            // The base radius of 1 plus the Sum modifier of 3 gives 4, which exceeds the 2.5
            // offset, so the coins reach the player and the score becomes 25.
            Engine.Advance(1f);
            Assert.Equal(25, player.StatsManagerPlayer.Score.Value);
        }

        [Fact]
        public void AnIronTrapIsTakenBackAndPlacedAgain()
        {
            var player = WithArtifact(nameof(Buffs.TakeTrapBuff));
            // The cast and the index both throw if acting on the artifact did not register this
            // buff.
            var buff = (Buffs.TakeTrapBuff)player.BuffManager.Buffs[typeof(Buffs.TakeTrapBuff)];
            var pool = Project.Resolve<IronTrap.Pool>();
            var trap = pool.Spawn(player.gameObject, pool); // the player's trap under its feet
            Engine.Step(3);

            PlayerPlay.Hold("Player/Action", 1);
            Engine.Step(3);
            // A taken trap is judged by its object going inactive; the cooldown then reads 1 while
            // the trap is held and 0 once it is placed again.
            Assert.False(trap.gameObject.activeInHierarchy, string.Join("\n", Engine.Exceptions));
            Assert.Equal(1, buff.Cooldown.Value);

            PlayerPlay.Hold("Player/UseItem", 1);
            Engine.Step(3);
            // Exactly one active IronTrap must exist, which is the one placed again.
            Assert.Single(Object.FindObjectsOfType<IronTrap>(), t => t.gameObject.activeInHierarchy);
            Assert.Equal(0, buff.Cooldown.Value);
        }

        [Fact]
        public void TheFireTotemIsPlacedWhereThePlayerStands()
        {
            var player = WithArtifact(nameof(Buffs.FireTotemBuff));
            PlayerPlay.Hold("Player/UseItem", 1);
            Engine.Step(3);
            var totem = Object.FindObjectOfType<FireTotemArtifact>();
            Assert.True(totem != null, string.Join("\n", Engine.Exceptions));
            // Vector2.Distance ignores z, so only the ground position is compared, within 0.1
            // units.
            Assert.True(Vector2.Distance(totem.transform.position, player.transform.position) < 0.1f);
            var boar = PlayerPlay.EnemyAhead(2f); // within its 3 units: it shoots at the boar
            Engine.Advance(2f);
            // Health below its maximum shows that the totem hit the boar.
            Assert.True(boar.StatsManager.Health.Value < boar.StatsManager.Health.MaxValue.Value, string.Join("\n", Engine.Exceptions));
        }

        [Fact]
        public void ABurningEnemySpawnsAFireSphere()
        {
            var player = PlayerPlay.ToForest("Warrior");
            TrapPlay.PutAway();
            var boar = PlayerPlay.EnemyAhead(5f);
            // Single requires exactly one FireData in the settings.
            Project.Resolve<ScrObj.EffectsSettings>().Datas.OfType<FireEffect.FireData>().Single().SpawnFireSphereChance = 100; // at each burn
            boar.AddEffect(Project.Resolve<EffectFactory>().Create(typeof(FireEffect), 1, player));
            Engine.Advance(1.5f);
            // The sphere's name shows that the fire effect's own sphere was the one attached to
            // the active spark.
            var spark = Object.FindObjectsOfType<Effects.EffectSpark>().First(s => s.gameObject.activeInHierarchy);
            Assert.True(spark.AssignedSphere.gameObject.activeInHierarchy, string.Join("\n", Engine.Exceptions));
            Assert.Equal("FireEffect Sphere", spark.AssignedSphere.name);
        }
    }
}
