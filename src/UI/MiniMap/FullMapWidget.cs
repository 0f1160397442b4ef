/*
 * Draws the full map with markers for enemies, interest points, chests and exits, plus a player
 * marker and a fog-of-war texture that is revealed around the player. Nothing runs until the map
 * graph manager reports a generated map. One frame later, if the map size is not zero, the map
 * rect and the fog texture are set up, and a timer that fires every updateInterval seconds
 * refreshes the markers and the fog while the player object is active. Every marker position is
 * found by converting world coordinates into the map rect using the map size.
 */
using System.Collections.Generic;
using System.Linq;
using InsaneScatterbrain.MapGraph;
using Custom;
using UI.Windows;
using UniRx;
using UnityEngine;
using UnityEngine.Experimental.Rendering;
using UnityEngine.UI;
using Zenject;
using Managers;

namespace UI.MiniMap
{
    public class FullMapWidget : MonoBehaviour
    {
        /// <summary>
        /// Multiplies the map texture size to get the displayed size; for example, a 512x512
        /// texture at 1.3 is shown at 665.6x665.6.
        /// </summary>
        [SerializeField] private float mapScale = 1.3f;
        /// <summary>
        /// The fog image is sized to the displayed map size times this factor, so at 1.3 it reaches
        /// beyond the map's edges.
        /// </summary>
        [SerializeField] private float outlineFog = 1.3f;
        [SerializeField] private float updateInterval = 0.2f;
        [SerializeField] private RawImage fullMap;
        [SerializeField] private RectTransform playerMarker;
        /// <summary>
        /// Multiplies the player's map position to find the fog texture pixel at the centre of the
        /// reveal.
        /// </summary>
        [SerializeField] private int fogOfWarScale = 3;
        /// <summary>
        /// Radius of the revealed area, in fog texture pixels.
        /// </summary>
        [SerializeField] private float fogOfWarRevealDistance = 5;


        [Header("Markers")]
        [SerializeField] private List<Image> enemyMarkers;
        [SerializeField] private List<Image> interestMarkers;
        [SerializeField] private List<Image> chestMarkers;
        [SerializeField] private List<Image> exitMarkers;
        [SerializeField] private Image markerPrefab;
        [SerializeField] private Transform interestMarkersContainer;

        [Header("Fog Of War")]
        [SerializeField] private RawImage fogOfWar;

        private Texture2D fogOfWarTexture;

        private MapGraphManager mapGraphManager;

        /// <summary>
        /// Last player marker position; UpdateFogOfWar also uses it as the centre of the reveal.
        /// </summary>
        private Vector3 playerMapPosition;
        /// <summary>
        /// mapRect and worldSize are captured in SetupFullMap and used by every coordinate
        /// conversion, so UpdateMap depends on that setup running first.
        /// </summary>
        private Rect mapRect;
        private Vector2 worldSize;

        [Inject]
        private void Init(MapGraphManager mapGraphManager, DescriptionWindow window, PlayersManager playersManager)
        {
            this.mapGraphManager = mapGraphManager;

            // The player is read once at injection, and the activity filter below checks this same
            // object.
            PlayerStateBehaviour player = playersManager.Player;

            // На первом кадре ещё будет деактивированный объект.
            mapGraphManager.OnGenerated
                .DelayFrame(1)
                .Do((Unit _) =>
                {
                    // A zero size means there is no map to show, so setup is skipped; the next
                    // step then returns an empty stream, so no updates are scheduled either.
                    if (mapGraphManager.Size == Vector2Int.zero)
                        return;

                    SetupFullMap();
                    SetupFogOfWar();
                })
                .SelectManyLatest((Unit _) => mapGraphManager.Size == Vector2Int.zero ? Observable.Empty<long>() : Observable.Interval(System.TimeSpan.FromSeconds(updateInterval)))
                .Where((long _) => player.gameObject.activeInHierarchy)
                .Subscribe((long _) =>
                {
                    UpdateMap();
                })
                .AddTo(this);
        }

        private void SetupFullMap()
        {
            var mapTextureSize = new Vector2(fullMap.texture.width, fullMap.texture.height);
            fullMap.rectTransform.sizeDelta = mapTextureSize * mapScale;
            worldSize = mapGraphManager.Size;
            // The rect is read after sizeDelta is set, so it reflects the scaled size.
            mapRect = fullMap.rectTransform.rect;
        }

        private void SetupFogOfWar()
        {
            // The fog texture has one pixel per unit of the scaled map size and starts fully
            // transparent; point filtering keeps the pixel edges hard.
            fogOfWarTexture = new Texture2D((int)fullMap.rectTransform.sizeDelta.x, (int)fullMap.rectTransform.sizeDelta.y, GraphicsFormat.R8G8B8A8_UNorm, TextureCreationFlags.None);
            fogOfWarTexture.filterMode = FilterMode.Point;

            for (var x = 0; x < fogOfWarTexture.width; x++)
            {
                for (var y = 0; y < fogOfWarTexture.height; y++)
                {
                    fogOfWarTexture.SetPixel(x, y, Color.clear);
                }
            }

            // Apply uploads the pixel changes to the GPU; without it the SetPixel calls would not
            // appear on screen.
            fogOfWarTexture.Apply();

            fogOfWar.texture = fogOfWarTexture;
            fogOfWar.rectTransform.sizeDelta = fullMap.rectTransform.sizeDelta * outlineFog;
        }

        private void UpdateMap()
        {
            // If no player position is available, the markers and the fog keep their previous
            // state.
            if (!Utils.Map.TryGetPlayerPosition(out Vector3 playerWorldPosition, mapGraphManager.Players))
                return;

            UpdateMarkers(enemyMarkers, mapGraphManager.Enemies, (EnemyStateBehaviour x) => x.transform.position);
            // Interest markers are rebuilt on every tick: Values supply the sprites and Keys the
            // positions, paired by index.
            UpdateMarkers(GetMarkers(mapGraphManager.InterestPoint.Values), mapGraphManager.InterestPoint.Keys, (Vector2 x) => x.ToVector3());
            UpdateMarkers(chestMarkers, mapGraphManager.Chests, (Vector2 x) => x.ToVector3());
            UpdateMarkers(exitMarkers, mapGraphManager.ExitsPosition, (Vector2 x) => x.ToVector3());

            playerMapPosition = Utils.Map.WorldCoordsToRect(playerWorldPosition, worldSize, mapRect);
            playerMarker.anchoredPosition = playerMapPosition;

            UpdateFogOfWar();
        }

        /// <summary>
        /// Destroys every interest marker from the previous call, then creates one marker per
        /// sprite and records it in interestMarkers so that the next call can remove it.
        /// </summary>
        private List<Image> GetMarkers(IEnumerable<Sprite> sprites)
        {
            List<Image> result = new List<Image>();

            interestMarkers.ForEach(x => Destroy(x.gameObject));
            interestMarkers.Clear();

            foreach (var sprite in sprites)
            {
                Image marker = Instantiate(markerPrefab, interestMarkersContainer);
                interestMarkers.Add(marker);

                marker.sprite = sprite;
                result.Add(marker);
            }

            return result;
        }

        private void UpdateMarkers<T>(ICollection<Image> markerContainer, ICollection<T> entityContainer, System.Func<T, Vector3> toWorldPosition)
        {
            // InitWidgets receives the entity count and a callback; the callback places the widget
            // at each index at the converted world position of the entity at that same index.
            UIHelper.InitWidgets(markerContainer, entityContainer.Count, (int index, Image widget) =>
            {
                widget.transform.localPosition = Utils.Map.WorldCoordsToRect(toWorldPosition(entityContainer.ElementAt(index)), worldSize, mapRect);
            });
        }

        /// <summary>
        /// For each offset (x, y) inside a quarter circle of radius r, four mirrored pixels around
        /// the player's fog position are set to black with alpha 0.01. For example, with r = 5 and
        /// x = 3, sqrt(25 - 9) = 4, so y runs from 0 to 3.
        /// </summary>
        private void UpdateFogOfWar()
        {
            float r = fogOfWarRevealDistance;

            for (var x = 0; x < r; x++)
            {
                int maxFogOfWarCoordsY = Mathf.RoundToInt(Mathf.Sqrt((r * r) - (x * x)));

                for (var y = 0; y < maxFogOfWarCoordsY; y++)
                {
                    if (System.Math.Abs(fogOfWarTexture.GetPixel(x, y).a - 1f) < float.Epsilon)
                        continue;

                    // Clamping makes any offsets that fall past the edges land on the border row
                    // or column instead of going out of range.
                    int fogOfWarCoordsX1 = (int)Mathf.Clamp(playerMapPosition.x * fogOfWarScale + x, 0, fogOfWarTexture.width - 1);
                    int fogOfWarCoordsX2 = (int)Mathf.Clamp(playerMapPosition.x * fogOfWarScale - x, 0, fogOfWarTexture.width - 1);
                    int fogOfWarCoordsY1 = (int)Mathf.Clamp(playerMapPosition.y * fogOfWarScale + y, 0, fogOfWarTexture.height - 1);
                    int fogOfWarCoordsY2 = (int)Mathf.Clamp(playerMapPosition.y * fogOfWarScale - y, 0, fogOfWarTexture.height - 1);

                    Color fogOfWarColor = new Color(0, 0, 0, 0.01f);
                    fogOfWarTexture.SetPixel(fogOfWarCoordsX1, fogOfWarCoordsY1, fogOfWarColor);
                    fogOfWarTexture.SetPixel(fogOfWarCoordsX2, fogOfWarCoordsY1, fogOfWarColor);
                    fogOfWarTexture.SetPixel(fogOfWarCoordsX1, fogOfWarCoordsY2, fogOfWarColor);
                    fogOfWarTexture.SetPixel(fogOfWarCoordsX2, fogOfWarCoordsY2, fogOfWarColor);
                }
            }

            fogOfWarTexture.Apply();
        }
    }
}
