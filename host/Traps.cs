using System;
using InsaneScatterbrain.ScriptGraph;
using StandIn;
using UnityEngine;
using Zenject;

namespace Host
{
    /// <summary>
    /// The rooms' traps, as their prefabs hold them and the regions' graphs lay them at the cells that the "Traps Percent" input
    /// gives (which region lays which trap, the areas and the times no file holds are guesses, README): each trap a trigger,
    /// injected as it is laid, with the children and references that its code reads.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>The traps that a generated location's graph lays: the forest's thorns, the swamp's mushrooms, the wasteland's
        /// heat and lava, the castle's wall and floor traps.</summary>
        private static void TrapPlaces(string scene, ScriptGraphGraph graph)
        {
            AsAsset(() =>
            {
                graph.Place("Traps Percent", scene == "ForestGeneration" ? new[] { Thorn() }
                    : scene == "SwampGeneration" ? new[] { Mushroom() }
                    : scene == "WastelandGeneration" ? new[] { TemperatureTrap(), LavaTrap() }
                    : new[] { WallTrap(), FloorTrap() });
            });
        }

        /// <summary>A trap's root: its components, injected as it is laid, and its trigger (a box of the size given).</summary>
        private static GameObject TrapPrefab(string name, float width, float height, params Type[] components)
        {
            var trap = Engine.Prefab(name, components);
            trap.AddComponent<ZenAutoInjecter>();
            var box = trap.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(width, height);
            return trap;
        }

        /// <summary>A thorn bush: a 1 x 1 trigger whose sprite (a child) it swaps while an actor is in it.</summary>
        private static GameObject Thorn()
        {
            var thorn = TrapPrefab("Thorn", 1f, 1f, typeof(Thorn));
            Child(thorn, "GFX", typeof(SpriteRenderer));
            return Engine.Load(thorn);
        }

        /// <summary>A mushroom: a 1 x 1 trigger with its sound, its sprite and animator a child.</summary>
        private static GameObject Mushroom()
        {
            var mushroom = TrapPrefab("Mushroom", 1f, 1f, typeof(AudioSource), typeof(Mushroom));
            Child(mushroom, "GFX", typeof(SpriteRenderer), typeof(Animator));
            return Engine.Load(mushroom);
        }

        /// <summary>A hot ground: a 3 x 3 trigger that heats the player standing in it.</summary>
        private static GameObject TemperatureTrap() => Engine.Load(TrapPrefab("Temperature Trap", 3f, 3f, typeof(TemperatureTrap)));

        /// <summary>A lava pit: its own context (LavaTrapInstaller) with the lava blobs' pool, a trigger 5 units across that sees the
        /// player, a blob thrown every 2 s that splashes where the player stood within 2 s.</summary>
        private static GameObject LavaTrap()
        {
            var lava = TrapPrefab("Lava Trap", 5f, 5f, typeof(GameObjectContext), typeof(LavaTrapInstaller), typeof(LavaTrap));
            Child(lava, "Projectiles");
            Set(lava.GetComponent<LavaTrap>(), "interval", 2f);
            Set(lava.GetComponent<LavaTrap>(), "projectileLifeTime", 2f);
            var blob = Engine.Prefab("Lava Projectile", typeof(LavaProjectile));
            Child(blob, "GFX", typeof(SpriteRenderer));
            Set(lava.GetComponent<LavaTrapInstaller>(), "lavaProjectile", Engine.Load(blob).GetComponent<LavaProjectile>());
            return Engine.Load(lava);
        }

        /// <summary>A wall's arrow trap: its own context with the Pechenegs' arrows' pool and their stats (the enemies'), a trigger
        /// 1 x 5 below it, the arrows shot down from its spawn point.</summary>
        private static GameObject WallTrap()
        {
            var wall = TrapPrefab("Wall Trap", 1f, 5f, typeof(GameObjectContext), typeof(Projectiles.ProjectileStatsInstaller),
                GameType("Architecture.Common.PoolInstaller"), typeof(WallTrap));
            wall.GetComponent<BoxCollider2D>().offset = new Vector2(0f, -2.5f);
            Set(wall.GetComponent<Projectiles.ProjectileStatsInstaller>(), "stats", Stats("WallTrap"));
            Set(wall.GetComponent(GameType("Architecture.Common.PoolInstaller")), "poolableObjects", new System.Collections.Generic.List<MonoBehaviour> { Pooled("PechenegArrow") });
            Set(wall.GetComponent<WallTrap>(), "arrowSpawnPoint", Child(wall, "Arrow Spawn Point").transform);
            return Engine.Load(wall);
        }

        /// <summary>A floor trap: a 1 x 1 trigger, its floor's sprite a child and its spikes another, hidden until they strike.</summary>
        private static GameObject FloorTrap()
        {
            var floor = TrapPrefab("Floor Trap", 1f, 1f, typeof(FloorTrap));
            Set(floor.GetComponent<FloorTrap>(), "floorRenderer", Child(floor, "GFX", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>());
            var spikes = Child(floor, "Spikes", typeof(SpriteRenderer));
            spikes.SetActive(false);
            Set(floor.GetComponent<FloorTrap>(), "spikesObject", spikes);
            return Engine.Load(floor);
        }
    }
}
