using System;
using System.Linq;
using InsaneScatterbrain.ScriptGraph;
using StandIn;
using UnityEngine;
using UnityEngine.AI;
using Zenject;

namespace Host
{
    /// <summary>The run's locations: the generated rooms, the elite and the boss locations (host/Scenes.cs makes the hub and the bases).</summary>
    public static partial class Scenes
    {
        private static void RegisterLocations()
        {
            Engine.RegisterScene("ForestGeneration", () => Generation("ForestGeneration", "MapGraphForestManager", ForestEnemies));
            Engine.RegisterScene("SwampGeneration", () => Generation("SwampGeneration", "MapGraphSwampManager", SwampEnemies));
            Engine.RegisterScene("WastelandGeneration", () => Generation("WastelandGeneration", "MapGraphSwampManager", WastelandEnemies));
            Engine.RegisterScene("CastleGeneration", () => Generation("CastleGeneration", "MapGraphForestManager", CastleEnemies));
            foreach (var (region, enemies) in new[] { ("Forest", ForestEnemies), ("Swamp", SwampEnemies), ("Wasteland", WastelandEnemies), ("Castle", CastleEnemies) })
                Engine.RegisterScene(region + "EliteLocation", () => Elite(region + "EliteLocation", enemies[0].classes.Except(NoComingState).ToArray()));
            // The splash that an actor drowning in water makes (ResourcesManager.Effects, Addressables' "effects" label).
            AddressableCatalog.Register("effects", Engine.Load(Engine.Prefab("Water Splash")));
            // The outline that a shield (the elite waves' enemies') draws on an enemy (ResourcesManager.Materials), blank as a placeholder is.
            var outline = (Material)Activator.CreateInstance(typeof(Material), true);
            outline.name = "EnemyOutlineMaterial";
            AddressableCatalog.Register("materials", outline);
            Engine.RegisterScene("ForestBossLocation", ForestBoss);
            Engine.RegisterScene("SwampBossLocation", SwampBoss);
            Engine.RegisterScene("WastelandBossLocation", () => Boss("WastelandBossLocation", "Actors.Enemies.Bosses.Lykho"));
            Engine.RegisterScene("CastleBossLocation", () => Boss("CastleBossLocation", "Actors.Enemies.Bosses.FinalBoss"));
        }

        /// <summary>The elite and boss rooms' size and their one exit, on the top side's middle (guesses).</summary>
        private static readonly Vector2Int FixedRoomSize = new Vector2Int(30, 30), FixedRoomExit = new Vector2Int(3, 50);

        /// <summary>An elite or boss room: the location's roots and a map graph that lays out a room of a fixed size with its exit.</summary>
        private static Component FixedRoom(string scene, string manager)
        {
            var map = Location(scene, manager);
            if (map == null) return null;
            var graph = map.GetComponent<ScriptGraphRunner>().Graph;
            foreach (var input in new[] { "Size", "Start", "Exits", "MapData" }) graph.InputParameters.Add(input);
            foreach (var output in new[] { "Players", "Exits" }) graph.OutputParameters.Add(output);
            var component = map.GetComponent(GameType(manager));
            Set(component, "<Size>k__BackingField", FixedRoomSize);
            return component;
        }

        /// <summary>An elite location: a fixed room whose elite waves (EliteEnemiesController) start when the player walks into its middle.</summary>
        private static void Elite(string scene, string[] enemies)
        {
            var map = FixedRoom(scene, "MapGraphForestBossManager");
            var controller = Root(scene, "Elite Enemies", "Actors.Enemies.Bosses.EliteEnemiesController");
            if (map == null || controller == null) return;
            Set(map, "<Exit>k__BackingField", FixedRoomExit);
            var trigger = Root(scene, "Start Waves Trigger");
            trigger.transform.position = RoomMiddle;
            Trigger(trigger, 6f);
            var waves = controller.GetComponent(GameType("Actors.Enemies.Bosses.EliteEnemiesController"));
            Set(waves, "EnemiesInWaveCount", 3);
            Set(waves, "EnemyPrefabs", Enemies(enemies));
            Set(waves, "waveCount", 3);
            Set(waves, "waveDelay", 20f);
            Set(waves, "spawnRadius", 8f);
            Set(waves, "safeRadius", 3f);
            Set(waves, "StartWavesTrigger", trigger);
            Set(waves, "mapGraphManager", map);
        }

        private static readonly Vector3 RoomMiddle = new Vector3(15f, 15f, 0f);

        /// <summary>A boss location: a fixed room with its exit and the boss placed in its middle.</summary>
        private static Component Boss(string scene, string boss)
        {
            var map = FixedRoom(scene, "MapGraphForestBossManager");
            var placed = PlacedEnemy(scene, boss);
            if (map == null || placed == null) return null;
            Set(map, "<Exit>k__BackingField", FixedRoomExit);
            placed.transform.position = RoomMiddle + Vector3.up * 5f;
            return placed;
        }

        /// <summary>The forest's boss: the bear (with its aura's sprite, "GFX 2"), whose battle starts when the player comes near (StartBattleTrigger).</summary>
        private static void ForestBoss()
        {
            const string scene = "ForestBossLocation";
            var bear = Boss(scene, "Bear");
            var trigger = Root(scene, "Start Battle Trigger", "Actors.Enemies.Bosses.StartBattleTrigger");
            if (bear == null || trigger == null) return;
            Child(bear.gameObject, "GFX 2", typeof(SpriteRenderer), typeof(Animator));
            trigger.transform.position = RoomMiddle;
            Trigger(trigger, 6f);
            var start = trigger.GetComponent(GameType("Actors.Enemies.Bosses.StartBattleTrigger"));
            Set(start, "boss", bear);
            AddTo(bear, GameType("Actors.Enemies.Bosses.BossDialogueStarter")); // the bear's line as the battle starts
            Set(start, "dialogueStarter", bear.gameObject.GetComponent(GameType("Actors.Enemies.Bosses.BossDialogueStarter")));
            Set(start, "targetGroup", UnityEngine.Object.FindObjectsOfType<Cinemachine.CinemachineTargetGroup>(true).First(g => g.gameObject.scene == trigger.scene));
            Engine.Load(trigger);
        }

        /// <summary>
        /// The swamp's boss: its own context (SwampBossInstaller) holding the head and the tail that come up from the water at the
        /// graph's head and tail points, and the spawner of the enemies that it calls.
        /// </summary>
        private static void SwampBoss()
        {
            const string scene = "SwampBossLocation";
            var map = FixedRoom(scene, "MapGraphSwampBossManager");
            var boss = Root(scene, "Swamp Boss", typeof(GameObjectContext).FullName, "SwampBoss.SwampBossInstaller");
            var spawner = Root(scene, "Swamp Enemies", "Managers.SwampEnemiesSpawner");
            if (map == null || boss == null || spawner == null) return;
            var graph = map.GetComponent<ScriptGraphRunner>().Graph;
            foreach (var output in new[] { "Enemies", "Shallow Points", "Head Points", "Tail Right Points", "Tail Left Points", "Tail Top Points", "Tail Bottom Points", "Ground" })
                graph.OutputParameters.Add(output);
            Set(map, "<Exits>k__BackingField", new System.Collections.Generic.List<Vector2Int> { FixedRoomExit });
            Set(map, "<CreateExit>k__BackingField", true);
            Child(boss, "Projectiles");
            var head = Child(boss, "Head", typeof(SpriteRenderer), typeof(BoxCollider2D), GameType("Enemies.Bosses.SwampBoss.SwampBossHead"));
            var tail = Child(boss, "Tail", typeof(SpriteRenderer), typeof(BoxCollider2D), GameType("Enemies.Bosses.SwampBoss.SmawpBossTail"));
            head.layer = tail.layer = LayerMask.NameToLayer("Enemy");
            var installer = boss.GetComponent(GameType("SwampBoss.SwampBossInstaller"));
            Set(installer, "stats", Stats("SwampBoss"));
            Set(installer, "swampBossHead", head.GetComponent(GameType("Enemies.Bosses.SwampBoss.SwampBossHead")));
            Set(installer, "swampBossTail", tail.GetComponent(GameType("Enemies.Bosses.SwampBoss.SmawpBossTail")));
            Set(head.GetComponent(GameType("Enemies.Bosses.SwampBoss.SwampBossHead")), "tail", tail.transform);
            Engine.Load(boss);
            var spawn = spawner.GetComponent(GameType("Managers.SwampEnemiesSpawner"));
            Set(spawn, "mapGraph", map);
            Set(spawn, "enemyPrefabs", Enemies(SwampEnemies[0].classes));
            Set(spawn, "spawnCount", 3);
        }

        /// <summary>The classes that leave ComingStateDefault null: the spawners that start their enemies coming (elite waves, the swamp
        /// boss's) are not given them.</summary>
        private static readonly string[] NoComingState = { "PechenegGray", "PechenegRed", "PechenegArcher", "PechenegRogue",
            "Actors.Enemies.Wasteland.Skeleton", "Actors.Enemies.Wasteland.Magician" };

        /// <summary>Each generated location's enemies: the manager's prefab arrays, by the classes they hold (guesses).</summary>
        private static readonly (string field, string[] classes)[] ForestEnemies =
        {
            ("EnemiesPrefabs", new[] { "Boar", "Bird", "Rabbit", "Werewolf" }),
            ("HarderEnemiesPrefabs", new[] { "Boar", "Bird", "Rabbit", "Werewolf" }),
            ("campEnemies", new[] { "PechenegGray", "PechenegRed", "PechenegArcher", "PechenegShield" }),
            ("miniBosses", new[] { "Leshy" }),
        };
        private static readonly (string field, string[] classes)[] SwampEnemies =
        {
            ("EnemiesPrefabs", new[] { "Slug", "SlugMother", "Mole", "Drowner", "FlyCaller" }),
            ("HarderEnemiesPrefabs", new[] { "Slug", "SlugMother", "Mole", "Drowner", "FlyCaller" }),
            ("humanEnemiesPrefabs", new[] { "PechenegGray", "PechenegRed", "PechenegArcher", "PechenegShield" }),
        };
        private static readonly (string field, string[] classes)[] WastelandEnemies =
        {
            ("EnemiesPrefabs", new[] { "Actors.Enemies.Wasteland.Skeleton", "Actors.Enemies.Wasteland.Magician", "Ghost" }),
            ("HarderEnemiesPrefabs", new[] { "Actors.Enemies.Wasteland.Skeleton", "Actors.Enemies.Wasteland.Magician", "Ghost" }),
            ("humanEnemiesPrefabs", new[] { "PechenegRogue", "PechenegArcher" }),
        };
        private static readonly (string field, string[] classes)[] CastleEnemies =
        {
            ("EnemiesPrefabs", new[] { "Rat", "Prisoner", "Imp" }),
            ("HarderEnemiesPrefabs", new[] { "Rat", "Prisoner", "Imp", "Kamikaze" }),
            ("campEnemies", new[] { "RatCaller", "Kamikaze" }),
            ("miniBosses", new[] { "Prisoner" }),
        };

        /// <summary>
        /// A generated room: the location's roots and its map graph, whose manager lays the room out from the graph's outputs.
        /// The graph's parameters are those that the manager sets and reads.
        /// </summary>
        private static void Generation(string scene, string manager, (string field, string[] classes)[] enemies)
        {
            var map = Location(scene, manager);
            if (map == null) return;
            var graph = map.GetComponent<ScriptGraphRunner>().Graph;
            foreach (var input in new[] { "Size", "Start", "Exits", "MapData", "Enemies Percent", "Human Enemies Percent", "Chests Count" }) graph.InputParameters.Add(input);
            foreach (var output in new[] { "Players", "Exits", "Enemies", "Interests", "Chests" }) graph.OutputParameters.Add(output);
            var forest = manager == "MapGraphForestManager";
            if (scene == "ForestGeneration") QuestPlaces(graph); // the side quest's NPC
            SideQuestPlaces(scene, graph);
            if (scene == "CastleGeneration") graph.Place("Chests Count", Economy.Chest()); // the castle's rooms without a point of interest
            TrapPlaces(scene, graph); // the region's traps, at the cells of the "Traps Percent" input
            foreach (var output in forest ? new[] { "Camp Enemies", "Mini Bosses" } : new[] { "Human Enemies", "Ground" }) graph.OutputParameters.Add(output);
            var component = map.GetComponent(GameType(manager));
            foreach (var (field, classes) in enemies) Set(component, field, Enemies(classes));
            if (forest) return; // the forest's manager takes its shares of enemies from the difficulty
            Set(component, "enemiesPercent", 1f);
            Set(component, "enemiesHumanPercent", 0.5f);
        }

        /// <summary>
        /// What every location of a run holds: the scene context with the location's installers, the UI, the camera rig, the nav
        /// mesh (its "Clamp" child), the waves manager, the spawn points, the weather, and the map graph object: the runner and the
        /// location's manager, with the room's parents and the exit prefab. Returns the map graph object, or null when its classes
        /// are not in the build.
        /// </summary>
        private static GameObject Location(string scene, string manager)
        {
            var context = Root(scene, "SceneContext", typeof(SceneContext).FullName, "Custom.SceneInstaller", "Architecture.Common.PoolInstaller");
            var ui = Ui(scene);
            var camera = CameraRig(scene);
            var navMesh = Root(scene, "NavMesh", typeof(NavMeshSurface2d).FullName, "NavMeshManager");
            if (navMesh != null) Child(navMesh, "Clamp", typeof(PolygonCollider2D), typeof(EdgeCollider2D));
            Root(scene, "WavesManager", "WavesManager");
            Root(scene, "Visit Location", "Analytics.VisitLocation"); // reports the visited location
            Root(scene, "Localization", typeof(Lean.Localization.LeanLocalization).FullName); // compiles its phrases as the room is shown again
            // The points that enemies run to or come from, around the player whom the container follows (eight at 8 units: guesses).
            var spawnPoints = Root(scene, "SpawnPoints", "SpawnPointsContainer");
            for (int i = 0; spawnPoints != null && i < 8; i++)
                Child(spawnPoints, "Spawn Point " + i).transform.localPosition = Quaternion.Euler(0f, 0f, i * 45f) * Vector3.right * 8f;
            Root(scene, "Weather", "WeatherManager", "RainController", "SnowController");
            Ground(scene);
            var main = Root(scene, "Main");
            var enemies = Root(scene, "Enemies");
            var map = Root(scene, "Map Graph", typeof(ScriptGraphRunner).FullName, manager);
            if (context == null || ui == null || map == null) return null;
            ScenePools(context);
            var installer = context.GetComponent(GameType("Custom.SceneInstaller"));
            ClosedWindows(installer);
            Economy.Items(installer, ui);
            Economy.UpgradeWindows(installer);
            PauseWindow(installer);
            SettingsControls(Get(installer, "settingsWindow"));
            // The full map's picture in the description window (a render texture asset in the prefab; its size is a guess).
            var fullMap = (UnityEngine.UI.RawImage)Get(Get(Get(installer, "descriptionWindow"), "fullMapWidget"), "fullMap");
            fullMap.texture = new Texture2D(256, 256);
            DeathPools(context);
            Set(installer, "windowsParent", ui.transform);
            Set(installer, "demoWindowParent", ui.transform);
            QuestPanel(installer, ui);
            Set(installer, "targetGroup", camera.GetComponentInChildren(typeof(Cinemachine.CinemachineTargetGroup), true));
            var graph = map.GetComponent(GameType(manager));
            Set(graph, "mainParent", main.transform);
            Set(graph, "enemiesParent", enemies.transform);
            Set(graph, "locationExitPrefab", ExitPrefab());
            return map;
        }

        /// <summary>The pooled prefabs that an enemy's death spawns, as their prefab files hold them: the loot's body (linear drag 5),
        /// trigger and light, the blood's sprite child, the flying text's RectTransform.</summary>
        private static void DeathPools(GameObject context)
        {
            foreach (Component prefab in (System.Collections.IList)Get(context.GetComponent(GameType("Architecture.Common.PoolInstaller")), "poolableObjects"))
            {
                var name = prefab.GetType().Name;
                if (name == "ScoreLoot" || name == "HealthLoot")
                {
                    Engine.Load(Child(prefab.gameObject, "Light", typeof(FunkyCode.LightSprite2D)));
                    AddTo(prefab, typeof(Rigidbody2D), GameType("Light2dSinAlpha"));
                    prefab.GetComponent<Rigidbody2D>().drag = 5f; // a guess: the push that spawns it dies down within half a unit
                    Trigger(prefab.gameObject, 0.5f);
                }
                if (name == "EnemyBlood") Engine.Load(Child(prefab.gameObject, "GFX", typeof(SpriteRenderer)));
                if (name == "FlyingNotificationText") prefab.gameObject.AddComponent<RectTransform>(); // a UI text: it moves its RectTransform
            }
        }

        /// <summary>The day cycle's settings asset that a run's rooms start: a day and a night of a minute each (guesses).</summary>
        private static void DayCycle(Component projectInstaller)
        {
            var settings = Get(projectInstaller, "dayCycleSettings");
            var phases = (System.Collections.IList)Get(settings, "phases");
            var phase = GameType("ScrObj.DayPhaseSettings");
            foreach (var night in new[] { false, true })
            {
                var p = Activator.CreateInstance(phase);
                Set(p, "duration", 60f);
                Set(p, "lightingIntensityGradient", new Gradient());
                Set(p, "spawnEnemies", night);
                Set(p, "enablePlayerLight", night);
                phases.Add(p);
            }
        }

        /// <summary>The room's ground: a trigger over the whole room that counts an actor on it as grounded (ChangeGroundedIndex), so that it
        /// doesn't drown; the water is where no ground is.</summary>
        private static void Ground(string scene)
        {
            var ground = Root(scene, "Ground", typeof(BoxCollider2D).FullName, "ChangeGroundedIndex");
            if (ground == null) return;
            ground.layer = LayerMask.NameToLayer("Environment");
            var box = ground.GetComponent<BoxCollider2D>();
            box.isTrigger = true;
            // The room's walls stop no push here (no solver), so the ground reaches past them: a knocked-back actor stays on land.
            box.size = new Vector2(RoomExtent + 2f * WallMargin, RoomExtent + 2f * WallMargin);
            box.offset = new Vector2(RoomExtent / 2f, RoomExtent / 2f);
            Set(ground.GetComponent(GameType("ChangeGroundedIndex")), "groundedIndex", 1);
        }

        /// <summary>The ground's side: the largest room of the map (four slots of 20 units) and its walls.</summary>
        private const float RoomExtent = 100f, WallMargin = 10f;

        /// <summary>The exit prefab: for each side of a room an exit side (saved inactive) and a fog group named after the side.</summary>
        private static Component ExitPrefab()
        {
            var type = GameType("LocationExit");
            var exit = Engine.Prefab("LocationExit", type);
            Trigger(exit, 2f);
            var sides = Enum.GetValues(GameType("Side")).Cast<object>().Select(side =>
            {
                var child = Child(exit, side + " Exit", GameType("ExitSide"));
                child.SetActive(false);
                Trigger(child, 2f);
                var exitSide = child.GetComponent(GameType("ExitSide"));
                Set(exitSide, "sideDirection", side);
                return exitSide;
            }).ToArray();
            var sideExits = Array.CreateInstance(GameType("ExitSide"), sides.Length);
            Array.Copy(sides, sideExits, sides.Length);
            Set(exit.GetComponent(type), "sideExits", sideExits);
            Set(exit.GetComponent(type), "fogGroups", sides.Select(side => { var fog = Child(exit, side.name.Replace(" Exit", " Fog")); fog.SetActive(false); return fog; }).ToArray());
            return Engine.Load(exit).GetComponent(type);
        }
    }
}
