/*
 * Checks that an animal flees from another actor inside its trigger radius and goes back to idle
 * once out of reach. Spawn builds the animal prefab in code, sets its private fields by reflection
 * and clones it through the project container. The test then steps the engine and checks states
 * and positions.
 */
using System.IO;
using System.Reflection;
using Actors.Abstract;
using StandIn;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>The wasteland's animals, made as their prefab holds them and injected through the project's container.</summary>
    public class AnimalTests
    {
        /// <summary>An animal as its prefab holds it: the actor's installer and stats, a body, a NavMesh agent, the trigger it watches.</summary>
        private static Animal Spawn(Vector2 position, float watchRadius)
        {
            var prefab = Engine.Prefab("Animal", typeof(GameObjectContext), typeof(ActorInstaller), typeof(Animal), typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(NavMeshAgent));
            Engine.CreatingAssets = true;
            var trigger = new GameObject("Trigger", typeof(CircleCollider2D)).GetComponent<CircleCollider2D>();
            new GameObject("GFX", typeof(Animator), typeof(SpriteRenderer)).transform.SetParent(prefab.transform, false);
            Engine.CreatingAssets = false;
            trigger.transform.SetParent(prefab.transform, false);
            trigger.isTrigger = true;
            trigger.radius = watchRadius;
            var stats = ScriptableObject.CreateInstance<ScrObj.Stats>();
            // Health and CritData are auto-properties, so their backing fields are written
            // directly.
            Set(stats, "<Health>k__BackingField", 10f);
            Set(stats, "<CritData>k__BackingField", new CritData(1f, 0));
            Set(prefab.GetComponent<ActorInstaller>(), "stats", stats);
            var animal = prefab.GetComponent<Animal>();
            Set(animal, "agent", prefab.GetComponent<NavMeshAgent>());
            Set(animal, "trigger", trigger);
            // With this at zero, the boar is expected to stay exactly where it was made.
            Set(animal, "randomMoveFarness", 0f);
            return ProjectContext.Instance.Container.InstantiatePrefab(Engine.Load(prefab), position, Quaternion.identity, null).GetComponent<Animal>();
        }

        /// <summary>
        /// Only finds a private instance field declared on the target's own type. GetField gives
        /// null for a wrong name, so a typo fails here with a NullReferenceException.
        /// </summary>
        private static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

        [Fact]
        public void AnAnimalRunsFromAnActorThatComesNearAndCalmsDownOutOfItsReach()
        {
            Engine.Reset();
            // Each run gets a fresh data folder under the temp path.
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName());
            // The material the actors' damage flash copies, from the game's asset catalog.
            Host.Scenes.MakeProjectContext();
            // The fox watches 2 units and the boar stands 1.5 units away, inside that radius. The
            // boar's 0.1 radius doesn't reach the fox, so only the fox should react.
            var fox = Spawn(Vector2.zero, 2f);
            var boar = Spawn(new Vector2(1.5f, 0f), 0.1f);

            Engine.Step(10);
            Assert.Equal(fox.RunState, fox.CurrentState.Value);
            Engine.Advance(1f);

            // An x of -1.5 to -1 puts the fox 2.5 to 3 units from the boar, past its 2-unit
            // trigger, which is why it should be idle again.
            Assert.InRange(fox.transform.position.x, -1.5f, -1f);
            Assert.Equal(fox.IdleState, fox.CurrentState.Value);
            Assert.Equal(new Vector3(1.5f, 0f, 0f), boar.transform.position);
            // Fails on any exception the engine caught during the steps, with their text as the
            // message.
            Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions));
        }
    }
}
