/*
 * Checks that the behaviour-tree tasks which set and read an actor's state act on a real
 * StateManager, using an Animal built at runtime from a prefab. Spawn resets the engine and gives
 * the save data a new temporary folder. It then makes the project context and assembles the
 * prefab's components and graphics child. Next it sets the stats and agent into private fields,
 * instantiates the prefab through the project container and steps two frames. IsPerforming builds
 * a new condition task on every call, so no task state carries over between checks. Each test ends
 * by requiring the engine to have logged no exceptions.
 */
using System.IO;
using System.Reflection;
using Actors.Abstract;
using BehaviorDesigner.Runtime.Tasks;
using BehaviourDesigner;
using BehaviourDesigner.StateBehavior.Action;
using BehaviourDesigner.StateBehavior.Conditional;
using StandIn;
using States;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>The behaviour trees' state tasks and the state manager on an actor made as its prefab holds it.</summary>
    public class EnemyRulesTests
    {
        private static Animal Spawn()
        {
            Engine.Reset();
            // A random folder name per spawn keeps data written by one test out of the next.
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName());
            Host.Scenes.MakeProjectContext();
            var prefab = Engine.Prefab("Animal", typeof(GameObjectContext), typeof(ActorInstaller), typeof(Animal), typeof(StateManager),
                typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(NavMeshAgent));
            // The flag is raised only while the graphics child is created and parented under the
            // prefab, and is lowered before anything else is made.
            Engine.CreatingAssets = true;
            new GameObject("GFX", typeof(Animator), typeof(SpriteRenderer)).transform.SetParent(prefab.transform, false);
            Engine.CreatingAssets = false;
            var stats = ScriptableObject.CreateInstance<ScrObj.Stats>();
            // These are the auto-properties' backing fields, so they are filled by reflection: 10
            // health and the crit data.
            Set(stats, "<Health>k__BackingField", 10f);
            Set(stats, "<CritData>k__BackingField", new CritData(1f, 0));
            Set(prefab.GetComponent<ActorInstaller>(), "stats", stats);
            Set(prefab.GetComponent<Animal>(), "agent", prefab.GetComponent<NavMeshAgent>());
            // Instantiating through the project container lets the prefab's GameObjectContext and
            // ActorInstaller run their bindings, with the stats set above.
            var animal = ProjectContext.Instance.Container.InstantiatePrefab(Engine.Load(prefab), Vector2.zero, Quaternion.identity, null).GetComponent<Animal>();
            Engine.Step(2);
            return animal;
        }

        /// <summary>
        /// Looks up the field on the object's runtime type only, so a private field declared on a
        /// base class is not found. A misspelled name makes GetField return null and the SetValue
        /// call throw.
        /// </summary>
        private static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

        /// <summary>
        /// The actor becomes the task's shared behaviour through a cast, and isPerforming is set to
        /// true before OnUpdate, so the result reflects only whether the selected state is current
        /// and still running.
        /// </summary>
        private static TaskStatus IsPerforming(StateBehaviour actor, string state)
        {
            var task = new IsStatePerforming { selectedState = state };
            Set(task, "currentBehavior", (SharedStateBehavior)actor);
            Set(task, "isPerforming", true);
            return task.OnUpdate();
        }

        [Fact]
        public void TheTreeSetsAStateByItsIdAndWaitsWhileItPerforms()
        {
            var animal = Spawn();
            var setState = new SetState { selectedState = "Damage" };
            Set(setState, "currentBehavior", (SharedStateBehavior)animal);

            // OnStart is called directly, without a running tree, so the state change happens at
            // once.
            setState.OnStart();

            // The state reached is the very instance registered under the id "Damage", not a new
            // one.
            Assert.Same(animal.States["Damage"], animal.CurrentState.Value);
            Assert.IsType<DamageState>(animal.CurrentState.Value);
            Assert.Equal(TaskStatus.Success, IsPerforming(animal, "Damage"));
            // After one simulated second the damage state no longer performs, so the same check
            // now fails.
            Engine.Advance(1f);
            Assert.Equal(TaskStatus.Failure, IsPerforming(animal, "Damage"));
            Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions));
        }

        [Fact]
        public void AStunnedActorsStunPerformsForItsDurationThroughTheTree()
        {
            var animal = Spawn();

            // After one second, more than the 0.5 passed here, the stun has ended and the actor is
            // back in its default state.
            animal.StateManager.Stun(new GameObject("Hitter").transform, 0f, 0.5f, new Models.FmodAudioData[0], 0f);

            Assert.IsType<StunState>(animal.CurrentState.Value);
            Assert.Equal(TaskStatus.Success, IsPerforming(animal, "Stun"));
            Engine.Advance(1f);
            Assert.Equal(TaskStatus.Failure, IsPerforming(animal, "Stun"));
            Assert.Equal(animal.StateDefault, animal.CurrentState.Value);
            Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions));
        }
    }
}
