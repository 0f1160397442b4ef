/*
 * Turns off disableTarget the first time the sibling IDisabable's OnDisable stream fires; First()
 * then ends the subscription.
 */
using UnityEngine;
using UniRx;

namespace Actors.Other
{
    [RequireComponent(typeof(IDisabable))]
    public class DisableOnceWhenIDisabableSubject : MonoBehaviour
    {
        [SerializeField] MonoBehaviour disableTarget;
        
        void Awake()
        {
            GetComponent<IDisabable>().OnDisable.First().Subscribe(_ =>
            {
                disableTarget.enabled = false;
            }).AddTo(this);
        }
    }
}
