// Stand-in for Smart Lighting 2D (namespace FunkyCode): a 2D lighting renderer, plain — lights, light sprites,
// colliders, their culling grids and the lighting manager's profile hold the values set on them and draw nothing.
using System;
using UnityEngine;

namespace FunkyCode
{
    /// <summary>A culling grid of the lights or colliders of one kind over the map: holds its set-up.</summary>
    public class LightingGrid<T>
    {
        public bool IsSetUp { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public int CellSize { get; private set; }
        public Func<T, Bounds, bool> InCell { get; private set; }

        internal LightingGrid() { StandIn.Engine.Resetting += Reset; }

        public void Setup(int width, int height, int cellSize, Func<T, Bounds, bool> inCell)
        {
            Width = width; Height = height; CellSize = cellSize; InCell = inCell; IsSetUp = true;
        }

        public void Reset()
        {
            Width = Height = CellSize = 0; InCell = null; IsSetUp = false;
        }
    }

    public class Light2D : MonoBehaviour
    {
        public static readonly LightingGrid<Light2D> Grid = new LightingGrid<Light2D>();
        public Color color = Color.white;
    }

    public class LightSprite2D : MonoBehaviour
    {
        public static readonly LightingGrid<LightSprite2D> Grid = new LightingGrid<LightSprite2D>();
        public Color color = Color.white;
    }

    /// <summary>The sprite a collider's shape takes its outline from: the SpriteRenderer on the collider's object.</summary>
    public class SpriteShape
    {
        private readonly Component owner;
        internal SpriteShape(Component owner) { this.owner = owner; }

        public SpriteRenderer GetSpriteRenderer() => owner.GetComponent<SpriteRenderer>();
    }

    public class LightColliderShape
    {
        public readonly SpriteShape spriteShape;
        internal LightColliderShape(Component owner) { spriteShape = new SpriteShape(owner); }
    }

    public class LightCollider2D : MonoBehaviour
    {
        public static readonly LightingGrid<LightCollider2D> Grid = new LightingGrid<LightCollider2D>();
        private LightColliderShape shape;

        public LightColliderShape mainShape => shape ??= new LightColliderShape(this);
        public bool IsInitialized { get; private set; }

        public void Initialize() => IsInitialized = true;
    }

    public class DayLightCollider2D : MonoBehaviour
    {
        public enum ShadowType { None, SpriteOffset }
        public enum MaskType { None, Sprite }

        public static readonly LightingGrid<DayLightCollider2D> Grid = new LightingGrid<DayLightCollider2D>();
        private LightColliderShape shape;

        public ShadowType shadowType;
        public MaskType maskType;
        public float shadowDistance = 1f;

        public LightColliderShape mainShape => shape ??= new LightColliderShape(this);
        public int UpdateCount { get; private set; }

        public void ForceUpdate() => UpdateCount++;
    }

    [Serializable]
    public class LightmapPreset
    {
        public Color darknessColor = Color.black;
    }

    [Serializable]
    public class LightmapPresetList
    {
        public LightmapPreset[] list = { new LightmapPreset() };
    }

    [Serializable]
    public class Profile
    {
        public LightmapPresetList lightmapPresets = new LightmapPresetList();
    }

    public class LightingManager2D : MonoBehaviour
    {
        public Profile profile = new Profile();

        /// <summary>The scene's lighting manager, made on first request as the real one is.</summary>
        public static LightingManager2D Get() =>
            FindObjectOfType<LightingManager2D>() ?? new GameObject("Lighting Manager 2D").AddComponent<LightingManager2D>();
    }
}
