/*
 * Shows the room map. On each global map generation it copies the current map texture, then places
 * POI widgets over rooms that have interest points and boss widgets over rooms that have a POB.
 * The candidates are the rooms already seen plus the rooms reached through the current room's
 * exits. Room centres are scaled from map coordinates into the raw image rect.
 */
using System.Collections.Generic;
using System.Linq;
using InsaneScatterbrain.MapGraph;
using Architecture;
using Managers.MapGraphManagers;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace UI.MiniMap
{
    public class RoomMapWidget : MonoBehaviour
    {
        [SerializeField] private RawImage rawImage;
        [SerializeField] private MapGraphGlobalMapManager globalMapManager;
        [SerializeField] private List<POIWidget> interestPoints;
        [SerializeField] private List<BossWidget> bossPoints;
        private MapData mapData;
        private GameManager gameManager;

        [Inject]
        private void Init(MapData mapData, GameManager gameManager)
        {
            this.mapData = mapData;
            this.gameManager = gameManager;
        }

        private void Awake()
        {
            globalMapManager.OnGenerated.Subscribe((_) =>
            {
                rawImage.texture = mapData.CurrentTexture.ToTexture2D();

                var ss = mapData.Rooms.Where((room) => room.IsSeened);
                var ss2 = mapData.CurrentRoom.Exits.Select((exit) => exit.ExitRoom);
                // Concat keeps both sources as they are, so a seen room that is also an exit
                // target is listed once for each.
                var ss4 = ss.Concat(ss2);
                UpdateMarkers(interestPoints, ss4.Where((room) => room.InterestPoints.Count > 0).ToList(),
                    (x) => new Vector3(x.Bounds.center.x, x.Bounds.center.y, 0));
                UpdateMarkers(bossPoints, ss4.Where((room) => room.POB != null).ToList(),
                    (x) => new Vector3(x.Bounds.center.x, x.Bounds.center.y, 0));
            }).AddTo(this);
        }

        private void UpdateMarkers(ICollection<POIWidget> markerContainer, List<MapRoom> entityContainer, System.Func<MapRoom, Vector3> toWorldPosition)
        {
            // The widget at index i is positioned over the room at index i and then filled from
            // that room.
            UIHelper.InitWidgets(markerContainer, entityContainer.Count, (int index, POIWidget widget) =>
            {
                widget.transform.localPosition = TransformWorldCoordsToMinimap(toWorldPosition(entityContainer.ElementAt(index)));
                widget.Set(entityContainer[index]);
            });
        }

        private void UpdateMarkers(ICollection<BossWidget> markerContainer, List<MapRoom> entityContainer, System.Func<MapRoom, Vector3> toWorldPosition)
        {
            // Boss widgets also receive the current game stage, which decides their icon.
            UIHelper.InitWidgets(markerContainer, entityContainer.Count, (int index, BossWidget widget) =>
            {
                widget.transform.localPosition = TransformWorldCoordsToMinimap(toWorldPosition(entityContainer.ElementAt(index)));
                widget.Set(entityContainer[index], gameManager.GameStage);
            });
        }

        /// <summary>
        /// Divides by the map size to get a 0-to-1 fraction, then scales by the rect. For example,
        /// a 100x50 map with an offset of (25, 25) and a 200x100 rect gives (0.25, 0.5), which
        /// becomes (50, 50).
        /// </summary>
        private Vector3 TransformWorldCoordsToMinimap(Vector3 offset)
        {
            Vector2Int worldSize = mapData.Size;
            var minimapOffset = new Vector3(offset.x / worldSize.x, offset.y / worldSize.y, offset.z);
            Rect rect = rawImage.rectTransform.rect;
            return new Vector3(minimapOffset.x * rect.width, minimapOffset.y * rect.height, 0);
        }
    }
}
