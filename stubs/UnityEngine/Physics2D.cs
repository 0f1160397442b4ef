// Stand-in for Unity's API: 2D physics queries (Physics2D) answered from the enabled Collider2D components of active objects,
// in world space (position + offset, rotated and scaled); circles, boxes and capsules by their shapes, polygons and edges by
// their bounds. The fixed step (StandIn.Engine) moves each body by its velocity and sends the trigger and collision messages
// of the colliders that touch (but for the pairs of layers that the layer collision matrix keeps apart); no forces, gravity
// or solver.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    public enum CapsuleDirection2D { Vertical = 0, Horizontal = 1 }

    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    [Serializable]
    public partial struct LayerMask
    {
        [SerializeField] private int m_Mask;

        /// <summary>The layer table: Unity's built-in layers, then the game's own (those that src/ names), each its own index.</summary>
        private static readonly string[] layers = BuildTable();

        private static string[] BuildTable()
        {
            var t = new string[32];
            t[0] = "Default"; t[1] = "TransparentFX"; t[2] = "Ignore Raycast"; t[4] = "Water"; t[5] = "UI";
            string[] game = { "Player", "Enemy", "GhostEnemy", "BatteringRam", "Rigid", "Environment" };
            for (int i = 0; i < game.Length; i++) t[6 + i] = game[i];
            return t;
        }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static int NameToLayer(string layerName) => Array.IndexOf(layers, layerName);

        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) throw new ArgumentNullException(nameof(layerNames));
            int mask = 0;
            foreach (var n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }

        public override string ToString() => m_Mask.ToString();
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public Vector2 relativeVelocity { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
    }

    /// <summary>What a collision message carries; made by StandIn.Engine.Collision for a test or the host to send.</summary>
    public partial class Collision2D
    {
        internal ContactPoint2D[] contactPoints = new ContactPoint2D[0];

        /// <summary>The other object's collider.</summary>
        public Collider2D collider { get; internal set; }
        /// <summary>The receiving object's own collider.</summary>
        public Collider2D otherCollider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Vector2 relativeVelocity { get; internal set; }
    }

    public partial class Collider2D
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>(true);

        /// <summary>The shape in world space: a convex outline rounded by a radius.</summary>
        internal virtual Shape2D WorldShape() => Shape2D.Bounds(new[] { Vector2.zero }, this, 0f);

        internal Vector2 WorldPoint(Vector2 local) => transform.TransformPoint(local + offset);

        public Bounds bounds
        {
            get
            {
                var s = WorldShape();
                Vector2 lo = s.Min - Vector2.one * s.Radius, hi = s.Max + Vector2.one * s.Radius;
                float z = transform.position.z;
                var b = new Bounds();
                b.SetMinMax(new Vector3(lo.x, lo.y, z), new Vector3(hi.x, hi.y, z));
                return b;
            }
        }

        public Vector2 ClosestPoint(Vector2 position) => WorldShape().ClosestPoint(position);
    }

    public partial class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override Shape2D WorldShape()
        {
            var s = transform.lossyScale;
            return new Shape2D(new[] { WorldPoint(Vector2.zero) }, radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)));
        }
    }

    public partial class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public float edgeRadius { get; set; }

        internal override Shape2D WorldShape()
        {
            Vector2 h = size / 2f;
            var s = transform.lossyScale;
            return new Shape2D(new[] { WorldPoint(new Vector2(-h.x, -h.y)), WorldPoint(new Vector2(h.x, -h.y)), WorldPoint(new Vector2(h.x, h.y)), WorldPoint(new Vector2(-h.x, h.y)) },
                edgeRadius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)));
        }
    }

    public partial class CapsuleCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(0.5f, 1f);
        public CapsuleDirection2D direction { get; set; }

        internal override Shape2D WorldShape()
        {
            var s = transform.lossyScale;
            bool vertical = direction == CapsuleDirection2D.Vertical;
            float across = vertical ? size.x * Math.Abs(s.x) : size.y * Math.Abs(s.y), along = vertical ? size.y * Math.Abs(s.y) : size.x * Math.Abs(s.x);
            float r = across / 2f, half = Math.Max(0f, along / 2f - r);
            Vector2 c = WorldPoint(Vector2.zero), axis = vertical ? (Vector2)transform.up : (Vector2)transform.right;
            return new Shape2D(new[] { c - axis.normalized * half, c + axis.normalized * half }, r);
        }
    }

    public partial class PolygonCollider2D : Collider2D
    {
        private List<Vector2[]> paths = new List<Vector2[]> { new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) } };

        public Vector2[] points { get => (Vector2[])paths[0].Clone(); set => paths[0] = (Vector2[])(value ?? new Vector2[0]).Clone(); }

        internal override Shape2D WorldShape() => Shape2D.Bounds(paths.SelectMany(p => p), this, 0f);
    }

    public partial class EdgeCollider2D : Collider2D
    {
        private Vector2[] edgePoints = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

        public Vector2[] points { get => (Vector2[])edgePoints.Clone(); set => edgePoints = (Vector2[])(value ?? new Vector2[0]).Clone(); }
        public float edgeRadius { get; set; }

        internal override Shape2D WorldShape() => Shape2D.Bounds(edgePoints, this, edgeRadius);
    }

    public partial class Rigidbody2D
    {
        private RigidbodyType2D type;

        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public RigidbodyType2D bodyType { get => type; set { type = value; if (value == RigidbodyType2D.Static) { velocity = Vector2.zero; angularVelocity = 0f; } } }
        public float mass { get; set; } = 1f;
        /// <summary>Linear drag, as the prefab sets it: each fixed step the velocity is scaled by 1 / (1 + dt * drag).</summary>
        public float drag { get; set; }
        public bool simulated { get; set; } = true;
        public RigidbodyConstraints2D constraints { get; set; }

        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }

        /// <summary>Impulse: v += f/m; Force: v += f/m * fixedDeltaTime. Only a dynamic, simulated body is pushed; frozen axes stay.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (type != RigidbodyType2D.Dynamic || !simulated || mass <= 0f) return;
            var dv = force / mass * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) dv.x = 0f;
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) dv.y = 0f;
            velocity += dv;
        }

        /// <summary>The fixed step's move: a dynamic or kinematic, simulated body goes by its velocity; frozen axes stay.</summary>
        internal void Move(float dt)
        {
            if (type == RigidbodyType2D.Static || !simulated) return;
            if (type == RigidbodyType2D.Dynamic && drag > 0f) velocity *= 1f / (1f + dt * drag);
            var d = velocity * dt;
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) d.x = 0f;
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) d.y = 0f;
            position += d;
        }
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        /// <summary>The pairs of colliders touching at the last fixed step, each with whether it is a trigger contact.</summary>
        private static Dictionary<(Collider2D, Collider2D), bool> touching = new Dictionary<(Collider2D, Collider2D), bool>();

        static Physics2D() => Engine.Resetting += () => touching.Clear();

        /// <summary>The layer collision matrix (the project's physics settings): the pairs of layers whose colliders don't touch.</summary>
        private static readonly bool[,] ignoredLayers = new bool[32, 32];

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) =>
            ignoredLayers[layer1, layer2] = ignoredLayers[layer2, layer1] = ignore;

        /// <summary>The colliders that queries see: enabled, on active objects, not on a body that isn't simulated, in the mask.</summary>
        internal static IEnumerable<Collider2D> Candidates(int layerMask) =>
            Simulated(Engine.LiveObjects().Where(g => g.activeInHierarchy && ((1 << g.layer) & layerMask) != 0));

        private static IEnumerable<Collider2D> Simulated(IEnumerable<GameObject> active) =>
            active.SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.enabled && (c.attachedRigidbody is var rb && (rb == null || rb.simulated)));

        /// <summary>
        /// The fixed step's contacts among the active objects' colliders: each pair on different bodies (one at least), on layers
        /// that the matrix doesn't keep apart, whose shapes overlap sends Enter, then Stay at each step, then Exit once the pair no longer
        /// touches, to both objects and their bodies' objects: OnTrigger…2D with the other collider if either is a trigger,
        /// else OnCollision…2D.
        /// </summary>
        internal static void Contacts(List<GameObject> active)
        {
            var colliders = Simulated(active).ToList();
            var shapes = colliders.Select(c => c.WorldShape()).ToList();
            var boxes = shapes.Select(s => (lo: s.Min - Vector2.one * s.Radius, hi: s.Max + Vector2.one * s.Radius)).ToList();
            var bodies = colliders.Select(c => c.attachedRigidbody).ToList();
            var now = new Dictionary<(Collider2D, Collider2D), bool>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (boxes[i].hi.x < boxes[j].lo.x || boxes[j].hi.x < boxes[i].lo.x || boxes[i].hi.y < boxes[j].lo.y || boxes[j].hi.y < boxes[i].lo.y ||
                        bodies[i] == bodies[j] || ignoredLayers[a.gameObject.layer, b.gameObject.layer] || !Shape2D.Overlap(shapes[i], shapes[j])) continue;
                    now[a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a)] = a.isTrigger || b.isTrigger;
                }
            var before = touching;
            touching = now;
            foreach (var pair in before)
                if (!now.TryGetValue(pair.Key, out var trigger) || trigger != pair.Value) Send(pair.Key, pair.Value, "Exit");
            foreach (var pair in now)
                Send(pair.Key, pair.Value, before.TryGetValue(pair.Key, out var trigger) && trigger == pair.Value ? "Stay" : "Enter");
        }

        private static void Send((Collider2D a, Collider2D b) pair, bool trigger, string phase)
        {
            Send(pair.a, pair.b, trigger, phase);
            Send(pair.b, pair.a, trigger, phase);
        }

        private static void Send(Collider2D self, Collider2D other, bool trigger, string phase)
        {
            // As Unity's callbacksOnDisable (on by default): a collider turned off while touching still hears its exit.
            bool exit = phase == "Exit";
            if (!self.gameObject.activeInHierarchy && !exit) return;
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            object argument = trigger ? (object)other : Engine.Collision(self, other);
            Engine.Send(self.gameObject, message, argument, exit);
            var body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) Engine.Send(body.gameObject, message, argument, exit);
        }

        internal static IEnumerable<Collider2D> Overlaps(Shape2D query, int layerMask) =>
            Candidates(layerMask).Where(c => Shape2D.Overlap(c.WorldShape(), query));

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) => OverlapCircleAll(point, radius, layerMask).FirstOrDefault();
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) =>
            Overlaps(new Shape2D(new[] { point }, radius), layerMask).ToArray();

        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers)
        {
            var rot = Quaternion.Euler(0f, 0f, angle);
            Vector2 h = size / 2f;
            var corners = new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) }.Select(c => point + (Vector2)(rot * c)).ToArray();
            return Overlaps(new Shape2D(corners, 0f), layerMask).ToArray();
        }
    }

    /// <summary>The stand-in's geometry: a convex outline (one point, a segment or a polygon) rounded by a radius, in world space.</summary>
    internal readonly struct Shape2D
    {
        public readonly Vector2[] Points;
        public readonly float Radius;

        public Shape2D(Vector2[] points, float radius) { Points = points; Radius = radius; }

        public static Shape2D Point(Vector2 p) => new Shape2D(new[] { p }, 0f);

        /// <summary>The axis-aligned bounds of the collider's local points in world space (never quite flat).</summary>
        public static Shape2D Bounds(IEnumerable<Vector2> localPoints, Collider2D c, float radius)
        {
            var world = localPoints.Select(c.WorldPoint).DefaultIfEmpty(c.WorldPoint(Vector2.zero)).ToList();
            var lo = new Vector2(world.Min(p => p.x), world.Min(p => p.y)) - Vector2.one * 1e-4f;
            var hi = new Vector2(world.Max(p => p.x), world.Max(p => p.y)) + Vector2.one * 1e-4f;
            var s = c.transform.lossyScale;
            return new Shape2D(new[] { lo, new Vector2(hi.x, lo.y), hi, new Vector2(lo.x, hi.y) }, radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)));
        }

        public Vector2 Min => new Vector2(Points.Min(p => p.x), Points.Min(p => p.y));
        public Vector2 Max => new Vector2(Points.Max(p => p.x), Points.Max(p => p.y));

        private IEnumerable<(Vector2 a, Vector2 b)> Edges()
        {
            if (Points.Length == 1) yield return (Points[0], Points[0]);
            else if (Points.Length == 2) yield return (Points[0], Points[1]);
            else for (int i = 0; i < Points.Length; i++) yield return (Points[i], Points[(i + 1) % Points.Length]);
        }

        public static bool Overlap(Shape2D a, Shape2D b) => Distance(a, b) <= a.Radius + b.Radius + 1e-5f;

        /// <summary>The distance between the two outlines (0 where they cross), not counting the radii.</summary>
        public static float Distance(Shape2D a, Shape2D b)
        {
            if (Intersect(a, b)) return 0f;
            float best = float.PositiveInfinity;
            foreach (var p in a.Points) foreach (var (s, e) in b.Edges()) best = Math.Min(best, (p - OnSegment(p, s, e)).magnitude);
            foreach (var p in b.Points) foreach (var (s, e) in a.Edges()) best = Math.Min(best, (p - OnSegment(p, s, e)).magnitude);
            return best;
        }

        /// <summary>Separating-axis test over the edges' normals and directions and the world axes.</summary>
        private static bool Intersect(Shape2D a, Shape2D b)
        {
            var axes = new List<Vector2> { Vector2.right, Vector2.up };
            foreach (var (s, e) in a.Edges().Concat(b.Edges()))
            {
                var d = e - s;
                if (d.sqrMagnitude < 1e-12f) continue;
                axes.Add(d.normalized);
                axes.Add(new Vector2(-d.y, d.x).normalized);
            }
            foreach (var axis in axes)
            {
                float aMin = a.Points.Min(p => Vector2.Dot(p, axis)), aMax = a.Points.Max(p => Vector2.Dot(p, axis));
                float bMin = b.Points.Min(p => Vector2.Dot(p, axis)), bMax = b.Points.Max(p => Vector2.Dot(p, axis));
                if (aMax < bMin - 1e-6f || bMax < aMin - 1e-6f) return false;
            }
            return true;
        }

        private static Vector2 OnSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            var d = b - a;
            float len = d.sqrMagnitude;
            return len < 1e-12f ? a : a + d * Mathf.Clamp01(Vector2.Dot(p - a, d) / len);
        }

        public Vector2 ClosestPoint(Vector2 p)
        {
            var point = Point(p);
            if (Points.Length >= 3 && Intersect(this, point)) return p;
            var best = Points[0];
            foreach (var (s, e) in Edges())
            {
                var q = OnSegment(p, s, e);
                if ((q - p).sqrMagnitude < (best - p).sqrMagnitude) best = q;
            }
            float d = (p - best).magnitude;
            return d <= Radius ? p : best + (p - best) / d * Radius;
        }
    }
}
