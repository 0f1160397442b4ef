/*
 * Renders the whole map into a render texture on each trigger. PreGenerate frames the capture
 * camera and temporarily reconfigures the main camera. Two frames later, Generate renders,
 * restores the main camera and switches this object off. Generate restores values that PreGenerate
 * saved, so the two must run in that order.
 */
using Cinemachine;
using Managers;
using UniRx;
using UnityEngine;
using Zenject;

public class MiniMapGenerator : MonoBehaviour
{
    const float CameraScale = 6f;
    const float OrthographicSize = 200f;

    [SerializeField] int renderTextureSizeScale = 3;
    [SerializeField] Camera renderTextureCamera;
    MapGraphManager mapGraphManager;
    LocationManager locationManager;
    CinemachineVirtualCamera virtualCamera;
    CameraManager cameraManager;
    
    float tempOrthographicSize;

    [Inject]
    void Init(MapGraphManager mapGraphManager, LocationManager locationManager, CameraManager cameraManager)
    {
        this.mapGraphManager = mapGraphManager;
        this.locationManager = locationManager;
        this.cameraManager = cameraManager;
    }
    
    void Awake()
    {
        // The location stream is mapped to Unit so both streams can merge; the activeInHierarchy
        // filter drops triggers once Generate has deactivated this object.
        mapGraphManager.OnGenerated.Merge(locationManager.OnVisitedLoad.SelectTo(Unit.Default))
            .Where(_ => gameObject.activeInHierarchy)
            .Do(_ => PreGenerate())
            .DelayFrame(2)
            .Subscribe(_ => Generate())
            .AddTo(this);
    }

    void PreGenerate()
    {
        Vector2Int mapSize = mapGraphManager.Size;
        renderTextureCamera.transform.position = new Vector3(mapSize.x * 0.5f, mapSize.y * 0.5f, -30f); 
        // Orthographic size is half the view height, so mapSize.y * 0.5 fits the map's full
        // height; a 40x30 map centers at (20, 15).
        renderTextureCamera.orthographicSize = mapSize.y * 0.5f;
        renderTextureCamera.enabled = true;

        Camera engineCamera = Camera.main;
        Transform engineCameraTransform = engineCamera.transform;
        virtualCamera = cameraManager.VirtualCamera.Value;
        
        virtualCamera.gameObject.SetActive(false);
        tempOrthographicSize = engineCamera.orthographicSize;
        engineCamera.orthographicSize = OrthographicSize;
        engineCameraTransform.localScale = engineCameraTransform.localScale * CameraScale;

        RenderTexture renderTexture = renderTextureCamera.targetTexture;
        // A created render texture must be released before its size can change; a 40x30 map at
        // scale 3 becomes 120x90.
        renderTexture.Release();
        renderTexture.width = mapSize.x * renderTextureSizeScale;
        renderTexture.height = mapSize.y * renderTextureSizeScale;
        renderTexture.Create();
    }

    void Generate()
    {
        renderTextureCamera.Render();
        gameObject.SetActive(false);
        
        renderTextureCamera.enabled = false;
        Camera.main.orthographicSize = tempOrthographicSize;
        // Divides by the same factor PreGenerate multiplied by, returning the main camera to its
        // earlier scale.
        Camera.main.transform.localScale /= CameraScale;
        virtualCamera.gameObject.SetActive(true);
    }
}
