/*
 * Drives the HUD minimap. When a non-empty map is generated, it sizes the radar, the map image and
 * a fog-of-war texture. A timer then redraws enemy, chest and exit markers and reveals fog around
 * the player. Interest-point markers are rebuilt half a second after each UpdatePOIonMap signal.
 * Timer work needs mapEnabled, which follows the component's enabled state, and an existing fog
 * texture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Managers;
using UniRx;
using UnityEngine;
using UnityEngine.Experimental.Rendering;
using UnityEngine.UI;
using Zenject;
using Object = UnityEngine.Object;

public class MiniMapWidget : MonoBehaviour
{
    [SerializeField] float textureScale = 15f;

    [SerializeField] RawImage miniMap;
    [Header("Radar")]
    [SerializeField] RectTransform radar;
    [SerializeField] float defaultRadarScale = 1f;
    /// <summary>
    /// Public multiplier on the radar's base size, reapplied by UpdateRadar on every tick.
    /// </summary>
    public float radarScale;
    
    [Header("Markers")]
    [SerializeField] List<Image> enemyMarkers;
    [SerializeField] List<Image> interestMarkers;
    [SerializeField] List<Image> chestMarkers;
    [SerializeField] List<Image> exitMarkers;
    [SerializeField] Image markerPrefab;
    [SerializeField] Transform interestMarkersContainer;
    
    [Header("Fog Of War")]
    [SerializeField] RawImage fogOfWar;
    [SerializeField] int fogOfWarScale = 3;
    [SerializeField] float fogOfWarRevealDistance = 5f;
    
    private Vector2 defaultRadarSizeDelta;
    private Texture2D fogOfWarTexture;
    
    private MapGraphManager mapGraphManager;
    private GlobalEventManager eventManager;
    
    
    [Inject]
    private void Init(MapGraphManager mapGraphManager, GlobalEventManager eventManager)
    {
        this.mapGraphManager = mapGraphManager;
        this.eventManager = eventManager;
    }

    void Awake()
    {
        mapGraphManager.OnGenerated.Subscribe((_) =>
        {
            // A zero size skips setup, so fogOfWarTexture stays null and the timer stays idle.
            if (mapGraphManager.Size == Vector2Int.zero)
                return;

            SetupRadar();
            SetupMiniMap();
            SetupFogOfWar();
        }).AddTo(this);

        // updateInterval is read once here; changing it later does not alter the running timer.
        Observable.Interval(TimeSpan.FromSeconds(updateInterval)).Where(_ => mapEnabled && fogOfWarTexture != null).Subscribe(_ => UpdateMap())
            .AddTo(this);
        
        eventManager.UpdatePOIonMap.Where(_ => mapEnabled).Delay(TimeSpan.FromSeconds(0.5)).Subscribe(_ => UpdatePOI())
            .AddTo(this);
    }


    [SerializeField] float updateInterval = 0.05f;
    bool mapEnabled = true;

    void OnEnable() => mapEnabled = true;

    void OnDisable() => mapEnabled = false;

    void SetupRadar()
    {
        // The base size is the current sizeDelta times defaultRadarScale: 100x100 at 1.5 becomes
        // 150x150, and radarScale 2 later gives 300x300.
        Vector2 realRadarScale = radar.sizeDelta * defaultRadarScale;
        radar.sizeDelta = realRadarScale;

        defaultRadarSizeDelta = realRadarScale;
        radarScale = defaultRadarScale;
    }

    void SetupMiniMap()
    {
        Vector2Int size = mapGraphManager.Size;
        Vector2 mapSize = miniMap.rectTransform.sizeDelta;
        // The map image uses textureScale pixels per map unit: a 40x30 map at 15 gives 600x450.
        mapSize.x = size.x * textureScale;
        mapSize.y = size.y * textureScale;
        miniMap.rectTransform.sizeDelta = mapSize;
    }

    void SetupFogOfWar()
    {
        Vector2Int size = mapGraphManager.Size;
        // fogOfWarScale texels per map unit turn 40x30 at 3 into 120x90; point filtering keeps
        // texel edges hard.
        fogOfWarTexture = new Texture2D(size.x * fogOfWarScale, size.y * fogOfWarScale, GraphicsFormat.R8G8B8A8_UNorm,
            TextureCreationFlags.None);
        fogOfWarTexture.filterMode = FilterMode.Point;

        for (int i = 0; i < fogOfWarTexture.width; i++)
        {
            for (int j = 0; j < fogOfWarTexture.height; j++)
            {
                fogOfWarTexture.SetPixel(i, j, Color.clear);
            }
        }

        // SetPixel changes reach the displayed texture only after Apply.
        fogOfWarTexture.Apply();

        fogOfWar.texture = fogOfWarTexture;
        fogOfWar.rectTransform.sizeDelta = miniMap.rectTransform.sizeDelta;
    }

    void UpdateMap()
    {
        if (!Utils.Map.TryGetPlayerPosition(out var playerPosition, mapGraphManager.Players))
        {
            return;
        }

        UpdateRadar();
        UpdateMarkers<EnemyStateBehaviour>(enemyMarkers, mapGraphManager.Enemies, x => x.transform.position);
        
        UpdateMarkers<Vector2>(chestMarkers, mapGraphManager.Chests, x => x.ToVector3(0f));
        UpdateMarkers<Vector2>(exitMarkers, mapGraphManager.ExitsPosition, x => x.ToVector3(0f));
        
        UpdateFogOfWar(playerPosition);
    }
    
    void UpdatePOI()
    {
        // Keys and Values of the same dictionary enumerate in matching order, so marker i lands on
        // the position of the icon it was built from.
        UpdateMarkers<Vector2>(GetMarkers(mapGraphManager.InterestPoint.Values), mapGraphManager.InterestPoint.Keys, x => x.ToVector3(0f));
    }
    
    List<Image> GetMarkers(IEnumerable<Sprite> sprites)
    {
        var markers = new List<Image>();
        // Each call destroys every previous interest marker and creates one new marker per sprite.
        interestMarkers.ForEach(x => Object.Destroy(x.gameObject));
        interestMarkers.Clear();
        
        foreach (var sprite in sprites)
        {
            var marker = Object.Instantiate(markerPrefab, interestMarkersContainer);
            interestMarkers.Add(marker);
            marker.sprite = sprite;
            markers.Add(marker);
        }

        return markers;
    }

    void UpdateRadar()
    {
        radar.sizeDelta = defaultRadarSizeDelta * radarScale;
    }

    void UpdateMarkers<T>(ICollection<Image> markerContainer, ICollection<T> entityContainer,
        Func<T, Vector3> toWorldPosition)
    {
        UIHelper.InitWidgets(markerContainer, entityContainer.Count, (index, widget) =>
        {
            // Widget index pairs with entity index, placing each marker at its entity's world
            // position converted into the minimap rect.
            widget.transform.localPosition =
                Utils.Map.WorldCoordsToRect(toWorldPosition(entityContainer.ElementAt(index)), mapGraphManager.Size, miniMap.rectTransform.rect);
        });
    }

    void UpdateFogOfWar(Vector3 playerPosition)
    {
        // The fog image moves opposite the player's minimap position.
        fogOfWar.rectTransform.localPosition =
            -Utils.Map.WorldCoordsToRect(playerPosition, mapGraphManager.Size, miniMap.rectTransform.rect);

        // Dividing by textureScale returns to map units; multiplying by fogOfWarScale below gives
        // texel coordinates.
        Vector3 texturePixelPosition = Utils.Map.WorldCoordsToRect(playerPosition, mapGraphManager.Size,
            miniMap.rectTransform.rect) / textureScale;

        // Walks a quarter disc of radius fogOfWarRevealDistance and mirrors each offset into four
        // quadrants. With radius 5, column 0 spans 5 rows, column 3 spans 4 (sqrt 16) and column 4
        // spans 3.
        for (int i = 0; i < fogOfWarRevealDistance; i++)
        {
            var j = Mathf.RoundToInt(Mathf.Sqrt(fogOfWarRevealDistance * fogOfWarRevealDistance - (i * i)));

            for (int k = 0; k < j; k++)
            {
                // Skips when the texel at (i, k) already has alpha 1.
                if (Math.Abs(fogOfWarTexture.GetPixel(i, k).a - 1) < float.Epsilon)
                    continue;

                // Clamping pins offsets past the texture edge to the border texel instead of
                // indexing out of range.
                int pixelX = (int)Mathf.Clamp(texturePixelPosition.x * fogOfWarScale + i, 0, fogOfWarTexture.width - 1);
                int pixelX2 = (int)Mathf.Clamp(texturePixelPosition.x * fogOfWarScale - i, 0, fogOfWarTexture.width - 1);
                int pixelY = (int)Mathf.Clamp(texturePixelPosition.y * fogOfWarScale + k, 0, fogOfWarTexture.height - 1);
                int pixelY2 = (int)Mathf.Clamp(texturePixelPosition.y * fogOfWarScale - k, 0, fogOfWarTexture.height - 1);

                // Revealed texels become black with alpha 0.01.
                Color c = new Color(0, 0, 0, 0.01f);
                fogOfWarTexture.SetPixel(pixelX, pixelY, c);
                fogOfWarTexture.SetPixel(pixelX2, pixelY, c);
                fogOfWarTexture.SetPixel(pixelX, pixelY2, c);
                fogOfWarTexture.SetPixel(pixelX2, pixelY2, c);
            }
        }

        // A single Apply after the loop uploads every change together.
        fogOfWarTexture.Apply();
    }
}
