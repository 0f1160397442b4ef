using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.AI;
using Zenject;

namespace Host
{
    /// <summary>
    /// The enemies' prefabs, in their plainest form: each enemy class's root with its GameObjectContext and EnemyInstaller (its
    /// stats asset), body, collider on the Enemy layer, nav mesh agent, health bar and state manager, the sprite and animator
    /// child, and the "Attack Point" trigger that its attack states switch on. The stats are guesses (README, "Guesses").
    /// </summary>
    public static partial class Scenes
    {
        private static readonly Dictionary<string, Component> EnemyPrefabs = new Dictionary<string, Component>();

        /// <summary>The prefabs of the enemy classes named, made once a run (each class that is not in the build is left out).</summary>
        private static Array Enemies(params string[] classes)
        {
            var prefabs = classes.Select(Enemy).Where(p => p != null).ToArray();
            var array = Array.CreateInstance(GameType("EnemyStateBehaviour"), prefabs.Length);
            Array.Copy(prefabs, array, prefabs.Length);
            return array;
        }

        /// <summary>The pools in an enemy's own context (a PoolInstaller on its prefab): its projectiles, which take its stats.</summary>
        private static readonly Dictionary<string, string[]> OwnPools = new Dictionary<string, string[]>
        {
            ["PechenegArcher"] = new[] { "PechenegArrow" },
            ["Ghost"] = new[] { "PechenegArrow" },
            ["PechenegRogue"] = new[] { "PechenegRogueKnife" },
            ["SlugMother"] = new[] { "SlugBubble" },
            ["FlyCaller"] = new[] { "Flyes", "RiseOfFlyes" },
        };

        private static Component Enemy(string name)
        {
            if (EnemyPrefabs.TryGetValue(name, out var made) && made) return made;
            var type = GameType(name);
            if (type == null) return null;
            return EnemyPrefabs[name] = Dress(Engine.Prefab(name.Split('.').Last(), EnemyComponents(type)), name);
        }

        /// <summary>An enemy placed in a scene (a boss): the same as its prefab, made among the scene's roots; null when its class is not in the build.</summary>
        private static Component PlacedEnemy(string scene, string name)
        {
            var type = GameType(name);
            var go = Root(scene, name.Split('.').Last(), type == null ? new[] { name } : EnemyComponents(type).Select(t => t.FullName).ToArray());
            return go == null ? null : Dress(go, name);
        }

        private static Type[] EnemyComponents(Type type) => new[] { typeof(GameObjectContext), GameType("Enemies.EnemyInstaller"), typeof(Rigidbody2D),
            typeof(CircleCollider2D), typeof(NavMeshAgent), GameType("UIActorManager"), GameType("States.StateManager"), type };

        /// <summary>Gives an enemy's root its layer, its children, its stats and its own pools.</summary>
        private static Component Dress(GameObject enemy, string name)
        {
            enemy.layer = LayerMask.NameToLayer("Enemy");
            enemy.GetComponent<CircleCollider2D>().radius = 0.4f;
            enemy.GetComponent<Rigidbody2D>().drag = 10f; // a guess, as the player's: pushes and attack forces die down
            Child(enemy, "GFX", typeof(SpriteRenderer), typeof(Animator));
            Child(enemy, "AudioContainer", GameType("AudioContainer"));
            var attackPoint = Child(enemy, "Attack Point", typeof(CircleCollider2D));
            attackPoint.GetComponent<CircleCollider2D>().isTrigger = true;
            attackPoint.GetComponent<CircleCollider2D>().radius = 0.5f;
            attackPoint.SetActive(false);
            Set(enemy.GetComponent(GameType("Enemies.EnemyInstaller")), "stats", Stats(name));
            // The references the prefab sets on the class itself: its own agent and attack point (the states take them when configured).
            Set(enemy.GetComponent(GameType(name)), "Agent", enemy.GetComponent<NavMeshAgent>());
            Set(enemy.GetComponent(GameType(name)), "<AttackPoint>k__BackingField", attackPoint.transform);
            if (OwnPools.TryGetValue(name, out var pooled))
                Set(enemy.AddComponent(GameType("Architecture.Common.PoolInstaller")), "poolableObjects", pooled.Select(Pooled).ToList());
            return Engine.Load(enemy).GetComponent(GameType(name));
        }

        /// <summary>An enemy's projectile (an arrow, a knife, a bubble, flies) as its prefab holds it: a body that its force moves,
        /// a trigger that hears what it hits, its graphics as the first child ("GFX", which the arrow and the knife turn) with the
        /// animator that the bubble plays, and its AudioContainer. Its layer touches the player's only (the project's physics
        /// settings; a guess), so that it flies over the ground and the nav mesh's clamp and past the enemies to the player.</summary>
        private static MonoBehaviour Pooled(string name)
        {
            var prefab = Engine.Prefab(name, GameType(name), typeof(Rigidbody2D), typeof(CircleCollider2D));
            prefab.layer = LayerMask.NameToLayer("Ignore Raycast");
            for (int layer = 0; layer < 32; layer++)
                Physics2D.IgnoreLayerCollision(prefab.layer, layer, layer != LayerMask.NameToLayer("Player"));
            AsAsset(() =>
            {
                prefab.GetComponent<CircleCollider2D>().isTrigger = true;
                Child(prefab, "GFX", typeof(SpriteRenderer), typeof(Animator));
                Child(prefab, "AudioContainer", GameType("AudioContainer"));
            });
            return (MonoBehaviour)Engine.Load(prefab).GetComponent(GameType(name));
        }

        /// <summary>An enemy's stats asset: level 1, 30 health, speed 2, 5 damage, no defence (guesses).</summary>
        private static ScriptableObject Stats(string name)
        {
            var stats = ScriptableObject.CreateInstance(GameType("ScrObj.Stats"));
            stats.name = name + " Stats";
            foreach (var (field, value) in new (string, float)[] { ("Health", 30f), ("Speed", 2f), ("Damage", 5f) })
                Set(stats, $"<{field}>k__BackingField", value);
            Set(stats, "<Level>k__BackingField", 1);
            return Engine.Load(stats);
        }
    }
}
