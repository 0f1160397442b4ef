/*
 * When the global map manager reports a generation, the current map data texture is converted and
 * shown in the raw image; the subscription is bound to this object's lifetime.
 */
using InsaneScatterbrain.MapGraph;
using Managers.MapGraphManagers;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace UI.MiniMap
{
    public class GlobalMapWidget : MonoBehaviour
    {
        [SerializeField] private RawImage rawImage;
        [SerializeField] private MapGraphGlobalMapManager globalMapManager;
        private MapData mapData;

        [Inject]
        private void Init(MapData mapData)
        {
            this.mapData = mapData;
        }

        private void Awake()
        {
            globalMapManager.OnGenerated.Subscribe((_) =>
            {
                rawImage.texture = mapData.CurrentTexture.ToTexture2D();
            }).AddTo(this);
        }
    }
}
