/*
 * Starts a bed as a trigger and turns it solid the first time any collider leaves it. This lets
 * bodies that spawn overlapping it get out first.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class LaboratoryBed : MonoBehaviour
{
    private BoxCollider2D boxCollider;

    private void Awake()
    {
        boxCollider = GetComponent<BoxCollider2D>();
        boxCollider.isTrigger = true;
    }

    private void Start()
    {
        boxCollider.OnTriggerExit2DAsObservable().Subscribe(_ => boxCollider.isTrigger = false).AddTo(this);
    }
}
