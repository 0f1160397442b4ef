/*
 * Adds groundedIndex to the isGroundedIndex counter of any StateBehaviour whose collider enters
 * this trigger, and subtracts it again when that collider leaves. Enter and exit events only count
 * once delay seconds have passed since Start.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using System;

public class ChangeGroundedIndex : MonoBehaviour
{
    [SerializeField] private int groundedIndex;
    [SerializeField] private float delay;

    private void Start()
    {
        IObservable<(Collider2D collider, int index)> enterStream = gameObject
            .OnTriggerEnter2DAsObservable()
            .Select(collider => (collider, groundedIndex));

        IObservable<(Collider2D collider, int index)> exitStream = gameObject
            .OnTriggerExit2DAsObservable()
            .Select(collider => (collider, groundedIndex * -1));

        // The merged enter and exit stream is only subscribed after the timer fires, so contacts
        // raised before delay seconds are dropped.
        Observable.Timer(TimeSpan.FromSeconds(delay))
            .SelectManyLatest((_) => Observable.Merge(enterStream, exitStream))
            .Subscribe(tuple =>
            {
                StateBehaviour stateBehaviour = tuple.collider.GetComponent<StateBehaviour>();
                if (stateBehaviour)
                {
                    // Colliders without a StateBehaviour are skipped. With groundedIndex 1, an
                    // enter then an exit adds 1 and then -1, so the net change is 0.
                    stateBehaviour.isGroundedIndex.Value += tuple.index;
                }
            })
            .AddTo(this);
    }
}
