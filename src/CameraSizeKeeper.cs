/*
 * Copies the orthographic size of the serialized camera onto this object's own camera at Awake,
 * and once more four frames after the injected map graph manager first signals generation, if one
 * was injected.
 */
using UniRx;
using UnityEngine;
using Zenject;

[RequireComponent(typeof(Camera))]
public class CameraSizeKeeper : MonoBehaviour
{
    [SerializeField] private Camera targetCamera;
    [InjectOptional]
    private MapGraphManager mapGraphManager;

    private void Awake()
    {
        SetSize();
        
        if (mapGraphManager)
        {
            mapGraphManager
                .OnGenerated
                .DelayFrame(4)
                .First()
                .Subscribe(_ =>
                {
                    SetSize();
                    
                });
        }
    }

    private void SetSize()
    {
        GetComponent<Camera>().orthographicSize = targetCamera.orthographicSize;
    }
}
