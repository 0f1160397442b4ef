/*
 * Runs a map graph when enabled, feeding it the injected or a default MapData, and once the graph
 * finishes stores the produced texture in MapData and raises OnGenerated. Awake sets the MapData
 * input and subscribes to OnProcessed before OnEnable starts the run, and results are handled 200
 * ms after processing. Subclasses can add inputs in ConfigureMapGraph and extend OnGenerate.
 */
using System.Collections.Generic;
using InsaneScatterbrain.MapGraph;
using InsaneScatterbrain.ScriptGraph;
using UniRx;
using Zenject;
using Component = UnityEngine.Component;

namespace Managers.MapGraphManagers
{
    public class MapGraphGlobalMapManager : UnityEngine.MonoBehaviour
    {
        protected ScriptGraphRunner mapGraphRunner;
        protected MapData mapData;

        public Subject<Unit> OnGenerated = new();
        private const string mapDataId = "MapData";
        private const string currentTextureId = "CurrentTexture";

        [Inject]
        private void Init(MapData mapData)
        {
            this.mapData = mapData;
        }

        protected virtual void Awake()
        {
            mapGraphRunner = GetComponent<ScriptGraphRunner>();
            ConfigureMapGraph();

            // Results reach OnGenerate 200 ms after each OnProcessed event, and the subscription
            // ends with this object.
            Observable.FromEvent<IReadOnlyDictionary<string, object>>(action => mapGraphRunner.OnProcessed += action,
                    action => mapGraphRunner.OnProcessed -= action).Delay(System.TimeSpan.FromMilliseconds(200))
                .Subscribe(OnGenerate)
                .AddTo(this);
        }


        private void OnEnable()
        {
            // Each enable runs the graph again, so OnGenerated can fire more than once.
            mapGraphRunner.Run();
        }

        protected virtual void OnGenerate(IReadOnlyDictionary<string, object> result)
        {
            // Throws if the result has no "CurrentTexture" entry or the entry is not TextureData.
            var textureData = (TextureData) result[currentTextureId];
            mapData.CurrentTexture = textureData;

            OnGenerated?.OnNext(Unit.Default);
        }

        protected virtual void ConfigureMapGraph()
        {
            if (!mapGraphRunner)
            {
                mapGraphRunner = GetComponent<ScriptGraphRunner>();
            }

            if (mapData == null)
            {
                // Falls back to an empty map when injection supplied no MapData.
                mapData = new MapData(UnityEngine.Vector2Int.down, 0, 0, new List<MapRoom>(), false);
            }

            SetRunner(mapDataId, mapData);
        }


        protected void SetRunner<T>(string id, T value)
        {
            // Falls back to GetComponent when called before Awake has stored the runner.
            var runner = mapGraphRunner ? mapGraphRunner : GetComponent<ScriptGraphRunner>();

            // Only inputs the graph declares are set; any other id is logged and skipped.
            if (runner.GraphProcessor.Graph.InputParameters.ContainsName(id))
            {
                runner.SetIn(id, value);
            }
            else
            {
                UnityEngine.Debug.Log("Map Graph doesn't contains " + id);
            }
        }
    }
}
