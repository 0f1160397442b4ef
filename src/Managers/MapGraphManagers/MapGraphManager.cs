/*
 * Drives a procedural map graph runner and handles its output. On Awake the common manager
 * subscribes to the runner's processed event and pushes the input parameters. When the graph
 * finishes, it takes the generated MapData, rebinds it in the container and picks the starting
 * room. The settings asset sent to the graph depends on whether the location manager reports
 * castle generation. The reversal flag is read from the save manager and then cleared.
 * EmptyMapGraphManager overrides OnGenerate with an empty body, so graph results are ignored.
 */
using System.Collections.Generic;
using System.Linq;
using InsaneScatterbrain.MapGraph;
using InsaneScatterbrain.ScriptGraph;
using Plugins.InsaneScatterbrain.MapGraph;
using UniRx;
using UnityEngine;
using Zenject;

namespace Managers.MapGraphManagers
{
    public class EmptyMapGraphManager : MapGraphManager
    {
        protected override void OnGenerate(IReadOnlyDictionary<string, object> result)
        {
        }
    }

    public class MapGraphCommonManager : MonoBehaviour
    {
        [SerializeField] private MapGenerationSettings mapGenerationSettings;
        [SerializeField] private MapGenerationSettings castleMapGenerationSettings;

        protected ScriptGraphRunner mapGraphRunner;

        private DiContainer container;
        private LocationManager locationManager;
        private Architecture.SaveManager saveManager;

        private const string mapGenerationSettingsId = "MapGenerationSettings";
        private const string reverseId = "Reverse";

        [Inject]
        private void Init(DiContainer container, LocationManager locationManager, Architecture.SaveManager saveManager,
            Architecture.GameManager gameManager)
        {
            this.container = container;
            this.locationManager = locationManager;
            this.saveManager = saveManager;
        }

        protected virtual void Awake()
        {
            mapGraphRunner = GetComponent<ScriptGraphRunner>();

            Observable.FromEvent<IReadOnlyDictionary<string, object>>(action => mapGraphRunner.OnProcessed += action,
                action => mapGraphRunner.OnProcessed -= action)
                .Subscribe(OnGenerate)
                .AddTo(this);

            ConfigureMapGraph();
        }

        protected virtual void OnGenerate(IReadOnlyDictionary<string, object> result)
        {
            MapData data = (MapData)result["MapData"];
            // Rebind replaces any MapData binding left by an earlier generation, so later resolves
            // get this map.
            container.Rebind<MapData>().FromInstance(data).AsSingle();

            MapRoom room;

            // On an inversed map the start is the first room on the highest Bounds.y row;
            // otherwise it is the last room with Bounds.y of 0. Max, First and Last all throw if
            // no room matches or Rooms is empty.
            if (data.IsInversed)
            {
                int heighestRoomY = data.Rooms.Max(x => x.Bounds.y);
                room = data.Rooms.
    First(room => room.Bounds.y == heighestRoomY);
            }
            else
            {
                room = data.Rooms.Last(room => room.Bounds.y == 0);
            }

            // The room is marked visited and made current before it is handed to the location
            // manager.
            room.SetVisited();

            data.CurrentRoom = room;
            locationManager.AddRoom(room);
        }

        private void OnValidate() => ConfigureMapGraph();

        public void ConfigureMapGraph()
        {
            // Injected fields are still null when OnValidate runs in the editor, so this falls
            // back to the plain settings and no reversal.
            if (locationManager != null && locationManager.CurrentGenerationType == "CastleGeneration")
            {
                SetRunner(mapGenerationSettingsId, castleMapGenerationSettings);
            }
            else
            {
                SetRunner(mapGenerationSettingsId, mapGenerationSettings);
            }

            if (saveManager != null)
            {
                SetRunner(reverseId, saveManager.IsMapReversed);
                // Clearing the flag after it is passed on means the reversal applies to one
                // configuration only; later calls send false.
                saveManager.IsMapReversed = false;
            }
            else
            {
                SetRunner(reverseId, false);
            }
        }

        protected void SetRunner<T>(string id, T value)
        {
            // OnValidate can run before Awake has cached the runner, so the component is looked up
            // directly in that case.
            ScriptGraphRunner runner = mapGraphRunner ? mapGraphRunner : GetComponent<ScriptGraphRunner>();
            // Only parameters the graph declares are set; an unknown name is logged and skipped.
            if (runner.GraphProcessor.Graph.InputParameters.ContainsName(id))
            {
                runner.SetIn(id, value);
            }
            else
            {
                Debug.Log("Map Graph doesn't contains " + id);
            }
        }
    }
}
