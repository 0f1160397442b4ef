// Stand-in for Insane Scatterbrain's Script Graph / Map Graph (the procedural map generator), plain: its graphs are
// editor data that this project doesn't hold, so a graph knows only the input parameter names given to it, and a run
// generates nothing — it hands back, as its outputs, the inputs that it was given.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InsaneScatterbrain.ScriptGraph
{
    /// <summary>The value of a port that carries none.</summary>
    public struct Void { }

    public class ScriptGraphParameters
    {
        private readonly HashSet<string> names = new HashSet<string>();

        public bool ContainsName(string name) => names.Contains(name);
        /// <summary>Declares an input parameter (what the graph's editor data would hold).</summary>
        public void Add(string name) => names.Add(name);
    }

    public class ScriptGraphGraph : ScriptableObject
    {
        public ScriptGraphParameters InputParameters { get; } = new ScriptGraphParameters();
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
        [NonSerialized] private ScriptGraphProcessor processor;
        private readonly Dictionary<string, object> inputs = new Dictionary<string, object>();

        public event Action<IReadOnlyDictionary<string, object>> OnProcessed;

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

        /// <summary>Runs the graph at once: the outputs are the inputs that were set, no map is generated.</summary>
        public void Run() => OnProcessed?.Invoke(new Dictionary<string, object>(inputs));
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
