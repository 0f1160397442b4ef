/*
 * On Start, registers this object's position and icon as a map interest point and signals a marker
 * rebuild; if either manager is missing, it does nothing.
 */
using Managers;
using UniRx;
using UnityEngine;
using Zenject;

public class POIIconDrawer : MonoBehaviour
{
    [SerializeField] Sprite icon;
    [InjectOptional] MapGraphManager mapGraphManager;
    [InjectOptional] GlobalEventManager eventManager;
    
    
    void Start()
    {
        if (mapGraphManager == null || eventManager == null)
            return;

        mapGraphManager.InterestPoint.Add(transform.position, icon);
        eventManager.UpdatePOIonMap.OnNext(Unit.Default);
    }
}
