// Stand-in for Unity's rendering API (plain): renderers, sprites, textures, materials and shaders hold the values set
// on them and draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum TransparencySortMode { Default, Perspective, Orthographic, CustomAxis }

    /// <summary>Shader properties held by id: what Material and MaterialPropertyBlock keep. A list of pairs, so that
    /// Instantiate copies it along with the material.</summary>
    [Serializable]
    internal sealed class PropertyValues
    {
        [Serializable] internal struct Entry { public int id; public object value; }
        internal List<Entry> entries = new List<Entry>();

        internal void Set(int id, object value)
        {
            entries.RemoveAll(e => e.id == id);
            entries.Add(new Entry { id = id, value = value });
        }
        internal T Get<T>(int id) => entries.FirstOrDefault(e => e.id == id).value is T v ? v : default;
        internal void CopyTo(PropertyValues other) => other.entries = new List<Entry>(entries);
    }

    public partial class Renderer
    {
        // Unity gives every renderer a default material; a blank one stands in for it.
        private Material[] sharedMats = { new Material { name = "Default" } };
        private readonly Dictionary<int, PropertyValues> blocks = new Dictionary<int, PropertyValues>();
        private bool ownMaterials;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        /// <summary>
        /// The base renderer's bounds here are an empty box at the transform's position, unlike
        /// Unity, which gives the world-space box around what the renderer draws.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        public Material sharedMaterial { get => sharedMats.FirstOrDefault(); set { sharedMats = new[] { value }; ownMaterials = false; } }
        public Material[] sharedMaterials { get => (Material[])sharedMats.Clone(); set { sharedMats = (Material[])value.Clone(); ownMaterials = false; } }

        /// <summary>As in Unity: the first use makes the renderer's own copies of its shared materials.</summary>
        public Material[] materials
        {
            get
            {
                if (!ownMaterials)
                {
                    sharedMats = sharedMats.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                    ownMaterials = true;
                }
                return (Material[])sharedMats.Clone();
            }
            set { sharedMats = (Material[])value.Clone(); ownMaterials = true; }
        }

        public Material material { get => materials.FirstOrDefault(); set => materials = new[] { value }; }

        public void GetPropertyBlock(MaterialPropertyBlock properties, int materialIndex) =>
            (blocks.TryGetValue(materialIndex, out var v) ? v : new PropertyValues()).CopyTo(properties.props);
        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex) => properties.props.CopyTo(blocks[materialIndex] = new PropertyValues());
    }

    public partial class SpriteRenderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipY { get; set; }

        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                var b = sprite.bounds;
                var scale = transform.lossyScale;
                // The size is the sprite's box scaled by the absolute lossy scale, so rotation is
                // left out of it, unlike Unity, whose world bounds grow to hold a rotated sprite.
                var size = Vector3.Scale(b.size, new Vector3(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z)));
                return new Bounds(transform.TransformPoint(b.center), size);
            }
        }
    }

    public partial class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public partial class Sprite
    {
        public float pixelsPerUnit { get; internal set; } = 100f;
        /// <summary>The sprite's extent in its own space; empty for the blank sprites that stand in for the game's art.</summary>
        public Bounds bounds { get; internal set; }
        public Rect rect { get; internal set; }
        public Rect textureRect { get; internal set; }
        public Vector2 pivot { get; internal set; }
    }

    public partial class Texture
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public partial class Texture2D
    {
        private Color[] pixels = new Color[0];

        internal Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
        /// <summary>
        /// The format and flags are ignored here, so no mip chain is made, unlike Unity, which
        /// creates the texture in that format.
        /// </summary>
        public Texture2D(int width, int height, Experimental.Rendering.GraphicsFormat format, Experimental.Rendering.TextureCreationFlags flags) : this(width, height) { }

        public Color GetPixel(int x, int y) => pixels.Length == 0 ? default : pixels[Index(x, y)];
        public void SetPixel(int x, int y, Color color) { if (pixels.Length > 0) pixels[Index(x, y)] = color; }
        public void Apply() { }

        // Out-of-range coordinates clamp or repeat by wrapMode, as Unity reads them.
        private int Index(int x, int y) => Wrap(y, height) * width + Wrap(x, width);
        private int Wrap(int v, int n) => wrapMode == TextureWrapMode.Repeat ? ((v % n) + n) % n : Math.Clamp(v, 0, n - 1);
    }

    public partial class RenderTexture : Texture
    {
        public int depth { get; set; }

        internal RenderTexture() { }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        /// <summary>
        /// Create always reports success and Release frees nothing here, whereas Unity's Create
        /// returns false when the texture cannot be made.
        /// </summary>
        public bool Create() => true;
        public void Release() { }
    }

    public partial class Material
    {
        private PropertyValues props = new PropertyValues();

        internal Material() { }
        public Material(Material source) { name = source.name; source.props.CopyTo(props); }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public void SetColor(string name, Color value) => props.Set(Shader.PropertyToID(name), value);
        /// <summary>
        /// A colour that was never set gives default(Color), which is clear black, here, unlike
        /// Unity, which reads the shader's default value for the property.
        /// </summary>
        public Color GetColor(string name) => props.Get<Color>(Shader.PropertyToID(name));
        public void SetFloat(string name, float value) => props.Set(Shader.PropertyToID(name), value);
        public void SetFloat(int id, float value) => props.Set(id, value);
        public float GetFloat(int id) => props.Get<float>(id);
        public void SetVector(int id, Vector4 value) => props.Set(id, value);
        public Vector4 GetVector(int id) => props.Get<Vector4>(id);
        public void SetTexture(string name, Texture value) => props.Set(Shader.PropertyToID(name), value);
    }

    public partial class Shader
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        /// <summary>A stable id per property name: the same name gives the same id for the whole run.</summary>
        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out var id)) ids[name] = id = ids.Count + 1;
                return id;
            }
        }
    }

    public sealed class MaterialPropertyBlock
    {
        internal PropertyValues props = new PropertyValues();

        public void SetColor(string name, Color value) => props.Set(Shader.PropertyToID(name), value);
    }

    public partial class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
    }
}

namespace UnityEngine.Rendering
{
    public partial class SortingGroup : Behaviour
    {
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }

    public static class GraphicsSettings
    {
        static GraphicsSettings() => StandIn.Engine.Resetting += () => { transparencySortMode = default; transparencySortAxis = Vector3.forward; };
        public static TransparencySortMode transparencySortMode { get; set; }
        public static Vector3 transparencySortAxis { get; set; } = Vector3.forward;
    }
}

namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat { None = 0, R8G8B8A8_UNorm = 8 }
    [Flags] public enum TextureCreationFlags { None = 0, MipChain = 1 }
}

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
}
