/*
 * Mirrors the render-texture setup of the outline camera: this camera draws into a screen-sized
 * point-filtered texture that is shown in a RawImage. The texture is rebuilt on resolution change,
 * and the current width and height are exposed through ScreenResolution.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

[RequireComponent(typeof(Camera))]
public class SoundWaveCamera : MonoBehaviour
{
    [SerializeField] private RawImage targetRawImage;
    [SerializeField] private CanvasScaler canvasScaler;
    public ReactiveProperty<Vector2> ScreenResolution = new ReactiveProperty<Vector2>();

    private Camera camera;
    
    private void Awake()
    {
        camera = GetComponent<Camera>();
        Refresh();
        
        // The Refresh in Awake covers the first frame. After that, refreshes happen only when the
        // polled resolution value changes.
        Observable.EveryUpdate()
            .Select(_ => Screen.currentResolution).DistinctUntilChanged()
            .Subscribe(_ => Refresh()).AddTo(this);
    }

    private void Refresh()
    {
        ScreenResolution.Value = new Vector2(Screen.width, Screen.height);
        
        RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 16);
        rt.filterMode = FilterMode.Point;

        camera.targetTexture = rt;

        // The RawImage takes the canvas scaler's rect size so the texture fills the canvas.
        targetRawImage.rectTransform.sizeDelta = canvasScaler.GetComponent<RectTransform>().sizeDelta;
        targetRawImage.texture = rt;
    }
}
