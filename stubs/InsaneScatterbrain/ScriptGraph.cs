// Stand-in for Insane Scatterbrain's Script Graph / Map Graph (the procedural map generator), plain: its graphs are
// editor data that this project doesn't hold, so a graph knows only the names of the input and output parameters given
// to it, and a run computes each declared output from the inputs that were set, in the plainest way: a room's points
// (Players, Exits and the point sets such as Enemies or Chests); a graph's prefab-placing node lays its prefab (or one of its prefab set's at each
// cell) at random cells, as many as its count input says (or its percent input's share of the room's cells), drawn from the graph's own random source.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace InsaneScatterbrain.ScriptGraph
{
    /// <summary>The value of a port that carries none.</summary>
    public struct Void { }

    public class ScriptGraphParameters
    {
        private readonly HashSet<string> names = new HashSet<string>();

        public bool ContainsName(string name) => names.Contains(name);
        /// <summary>Declares a parameter (what the graph's editor data would hold).</summary>
        public void Add(string name) => names.Add(name);
        internal IEnumerable<string> Names => names;
    }

    public class ScriptGraphGraph : ScriptableObject
    {
        public ScriptGraphParameters InputParameters { get; } = new ScriptGraphParameters();
        public ScriptGraphParameters OutputParameters { get; } = new ScriptGraphParameters();
        internal Dictionary<string, GameObject[]> Placed { get; } = new Dictionary<string, GameObject[]>();

        /// <summary>A prefab-placing node (editor data): the graph lays the prefab (or one of the set, drawn at each cell) as many
        /// times as the count input says, or at the percent input's share of the room's cells.</summary>
        public void Place(string countInput, params GameObject[] prefabs)
        {
            InputParameters.Add(countInput);
            Placed[countInput] = prefabs;
        }
    }

    public class ScriptGraphProcessor
    {
        private readonly ScriptGraphRunner runner;
        internal ScriptGraphProcessor(ScriptGraphRunner runner) { this.runner = runner; }

        public ScriptGraphGraph Graph => runner.Graph;
    }

    public class ScriptGraphRunner : MonoBehaviour
    {
        [SerializeField] private ScriptGraphGraph graphProgram;
        [SerializeField] private bool runOnStart;
        [NonSerialized] private ScriptGraphProcessor processor;
        private readonly Dictionary<string, object> inputs = new Dictionary<string, object>();

        public event Action<IReadOnlyDictionary<string, object>> OnProcessed;

        /// <summary>The prefab-placing nodes' random source: the graph's own (it draws nothing from UnityEngine.Random), the same seed
        /// after each reset of the engine, so that runs repeat; a seed other than UnityEngine.Random's, whose draws give the points.</summary>
        private static System.Random placing = new System.Random(PlacingSeed);
        private const int PlacingSeed = 271828;
        static ScriptGraphRunner() => StandIn.Engine.Resetting += () => placing = new System.Random(PlacingSeed);

        public ScriptGraphGraph Graph
        {
            get => graphProgram ??= ScriptableObject.CreateInstance<ScriptGraphGraph>();
            set => graphProgram = value;
        }

        public ScriptGraphProcessor GraphProcessor => processor ??= new ScriptGraphProcessor(this);

        public void SetIn(string name, object value)
        {
            if (!Graph.InputParameters.ContainsName(name))
                throw new ArgumentException($"The graph has no input parameter named \"{name}\".", nameof(name));
            inputs[name] = value;
        }

        private void Start()
        {
            if (runOnStart) Run();
        }

        /// <summary>Runs the graph at once: each output that the graph declares, computed from the inputs.</summary>
        public void Run()
        {
            foreach (var placed in Graph.Placed)
                if (inputs.TryGetValue(placed.Key, out var count))
                    foreach (var cell in Cells(placed.Key.EndsWith(" Percent") ? Share(count) : Convert.ToInt32(count), placing))
                        Instantiate(placed.Value[placing.Next(placed.Value.Length)], new Vector3(cell.x, cell.y), Quaternion.identity, transform);
            OnProcessed?.Invoke(Graph.OutputParameters.Names.ToDictionary(name => name, Output));
        }

        private object Output(string name)
        {
            switch (name)
            {
                case "Players": return new[] { EdgePoint(((Vector2Int[])inputs["Start"])[0]) };
                case "Exits": return ((Vector2Int[])inputs["Exits"]).Select(EdgePoint).ToArray();
                case "MapData": case "CurrentTexture": throw new NotSupportedException($"The graph's output \"{name}\" (the global map) is not computed here.");
                default: return Points(name);
            }
        }

        /// <summary>The cell on the room's edge at an exit's (side, percent): side 0 left, 1 bottom, 2 right, 3 top; the
        /// percent runs along the side from its bottom or left end.</summary>
        private Vector2Int EdgePoint(Vector2Int exit)
        {
            var size = (Vector2Int)inputs["Size"];
            int Along(int length) => Mathf.Clamp(exit.y, 0, 100) * (length - 1) / 100;
            switch (exit.x)
            {
                case 0: return new Vector2Int(0, Along(size.y));
                case 1: return new Vector2Int(Along(size.x), 0);
                case 2: return new Vector2Int(size.x - 1, Along(size.y));
                default: return new Vector2Int(Along(size.x), size.y - 1);
            }
        }

        /// <summary>Distinct random cells of the room: as many as the "name Count" input, or the "name Percent" input's share
        /// of the room's cells; one where the graph has neither.</summary>
        private Vector2Int[] Points(string name)
        {
            return Cells(inputs.TryGetValue(name + " Count", out var n) ? Convert.ToInt32(n)
                : inputs.TryGetValue(name + " Percent", out var p) ? Share(p)
                : 1);
        }

        /// <summary>A percent input's share of the room's cells.</summary>
        private int Share(object percent)
        {
            var size = (Vector2Int)inputs["Size"];
            return Mathf.RoundToInt(size.x * size.y * Convert.ToSingle(percent) / 100f);
        }

        /// <summary>Distinct random cells of the room, as many as asked (at most all of them), drawn from UnityEngine.Random or the
        /// source given.</summary>
        private Vector2Int[] Cells(int count, System.Random random = null)
        {
            var size = (Vector2Int)inputs["Size"];
            int cells = size.x * size.y;
            var points = new List<Vector2Int>();
            while (points.Count < Mathf.Min(count, cells))
            {
                var point = random == null ? new Vector2Int(UnityEngine.Random.Range(0, size.x), UnityEngine.Random.Range(0, size.y))
                    : new Vector2Int(random.Next(size.x), random.Next(size.y));
                if (!points.Contains(point)) points.Add(point);
            }
            return points.ToArray();
        }
    }
}

namespace InsaneScatterbrain.MapGraph
{
    public class MapGraphGraph : ScriptGraph.ScriptGraphGraph { }
}

namespace InsaneScatterbrain.States
{
    /// <summary>The plug-in's state type; src/ only names it in an alias.</summary>
    public abstract class State { }
}

namespace InsaneScatterbrain
{
    // Named only in a using: declared empty.
    internal static class NamespaceMarker { }
}
