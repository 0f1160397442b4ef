using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Cinemachine;
using InsaneScatterbrain.MapGraph;
using InsaneScatterbrain.ScriptGraph;
using Managers;
using Managers.MapGraphManagers;
using StandIn;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>
    /// The map graphs: the global map's graphs lay out a new map and draw it; a room's manager sets its graph's inputs, runs
    /// it and lays the room out from its outputs. Each graph declares its parameters, as the location scene does.
    /// </summary>
    public class MapGraphTests
    {
        /// <summary>Boots the game and leaves the StartGame menu for a location scene, empty until a test fills it.</summary>
        private static DiContainer Boot()
        {
            Host.Program.Boot(Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName()));
            Engine.Step(2);
            Engine.RegisterScene("Location", () => { });
            Engine.LoadNow("Location");
            return ProjectContext.Instance.Container;
        }

        private static GameObject MapGraph(Type manager, string[] inputs, string[] outputs)
        {
            var mapGraph = Engine.Prefab(manager.Name, typeof(ScriptGraphRunner), manager);
            var graph = mapGraph.GetComponent<ScriptGraphRunner>().Graph;
            inputs.ToList().ForEach(graph.InputParameters.Add);
            outputs.ToList().ForEach(graph.OutputParameters.Add);
            return mapGraph;
        }

        [Fact]
        public void TheGlobalMapsGraphsLayOutANewMapThatStartsAtTheBottomAndDrawTheRoomsSeen()
        {
            var scene = new DiContainer(Boot());
            var common = MapGraph(typeof(MapGraphCommonManager), new[] { "MapGenerationSettings", "Reverse" }, new[] { "MapData" });
            Set(common.GetComponent<ScriptGraphRunner>(), "runOnStart", true);
            scene.InstantiatePrefab(Engine.Load(common));
            Engine.Step();
            var map = scene.Resolve<MapData>();
            scene.InstantiatePrefab(Engine.Load(MapGraph(typeof(MapGraphGlobalMapManager), new[] { "MapData" }, new[] { "CurrentTexture" })));
            Engine.Advance(0.3f);

            var room = map.CurrentRoom;
            Assert.NotSame(ProjectContext.Instance.Container.Resolve<MapData>(), map);
            Assert.Equal(0, room.Bounds.y);
            Assert.True(room.IsVisited);
            Assert.All(room.Exits, exit => Assert.Contains(exit.ExitRoom.Exits, back => back.ExitRoom == room));
            var picture = map.CurrentTexture.ToTexture2D();
            var other = room.Exits[0].ExitRoom.Bounds.center;
            Assert.Equal(Color.white, picture.GetPixel((int)room.Bounds.center.x, (int)room.Bounds.center.y));
            Assert.Equal(Color.clear, picture.GetPixel((int)other.x, (int)other.y));
            Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions));
        }

        [Fact]
        public void ARoomsRunPutsItsExitsOnTheRoomsSidesAndThePlayerAtTheStartSide()
        {
            var project = Boot();
            var settings = project.Resolve<Player.PlayersSettings>();
            var player = settings.DefaultPlayer;
            var players = new PlayersManager(settings);
            players.ChangeActivePlayer(player);

            // What the location scene holds beside the room: the nav mesh and its clamp, the camera.
            var navMesh = new GameObject("NavMesh", typeof(NavMeshSurface2d));
            new GameObject("Clamp", typeof(PolygonCollider2D), typeof(EdgeCollider2D)).transform.SetParent(navMesh.transform);
            var camera = Engine.Prefab("Camera", typeof(CinemachineVirtualCamera), typeof(CameraManager)).GetComponent<CameraManager>();
            camera.VirtualCamera.Value = camera.GetComponent<CinemachineVirtualCamera>();
            var scene = new DiContainer(project);
            scene.Bind<PlayersManager>().FromInstance(players);
            scene.BindInterfacesAndSelfTo<Factories.GameObjectFactory>().AsSingle();
            scene.Bind<EnemyFactory>().AsSingle();
            scene.Bind<NavMeshManager>().FromInstance(navMesh.AddComponent<NavMeshManager>());
            scene.Bind<CameraManager>().FromInstance(camera);
            scene.Bind<QuestMapInstaller>().AsSingle();

            var room = MapGraph(typeof(MapGraphManager), new[] { "Size", "Start", "Exits" }, new[] { "Players", "Exits" });
            Set(room.GetComponent<MapGraphManager>(), "locationExitPrefab", ExitPrefab());
            var manager = scene.InstantiatePrefab(Engine.Load(room)).GetComponent<MapGraphManager>();
            Engine.Step(4);

            // The start room of the project's map (two slots high) has exits on its left side and its top, at 38% and 50%
            // of them; a new game starts the player on the left side, moved into the room.
            var exits = manager.ExitsPosition.ToArray();
            Assert.Equal(new Vector2Int(20, 40), manager.Size);
            Assert.Equal(new[] { new Vector2(0, 14), new Vector2(9, 39) }, exits);
            Assert.Equal(exits, manager.ExitPrefabs.Select(exit => (Vector2)exit.transform.position));
            Assert.Equal(new Vector3(1.1f, 0, 0), player.transform.position);
            Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions));
        }

        /// <summary>The exit prefab: for each side of a room an exit side and a fog group named after it.</summary>
        private static LocationExit ExitPrefab()
        {
            var exit = Engine.Prefab("LocationExit", typeof(LocationExit)).GetComponent<LocationExit>();
            var sides = ((Side[])Enum.GetValues(typeof(Side))).Select(side =>
            {
                var exitSide = Child(exit, side + " Exit", typeof(ExitSide)).GetComponent<ExitSide>();
                Set(exitSide, "sideDirection", side);
                return exitSide;
            }).ToArray();
            Set(exit, "sideExits", sides);
            Set(exit, "fogGroups", sides.Select(side => Child(exit, side.SideDirection + " Fog")).ToArray());
            return Engine.Load(exit);
        }

        private static GameObject Child(Component parent, string name, params Type[] components)
        {
            var child = Engine.Prefab(name, components);
            child.SetActive(false);
            child.transform.SetParent(parent.transform);
            return child;
        }

        private static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
    }
}
