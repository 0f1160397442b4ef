/*
 * Calls Explode on a sibling Explodable once, time seconds after Start; without one it does
 * nothing, and destroying this component first cancels the timer.
 */
using System;
using UniRx;
using UnityEngine;

namespace Actors.Other
{
    public class ExplodeAfterTime : MonoBehaviour
    {
        [SerializeField] float time;

        void Start()
        {
            var explodable = GetComponent<Explodable>();

            if (explodable == null) 
                return;
            
            Observable.Timer(TimeSpan.FromSeconds(time)).Subscribe(_ =>
            {
                explodable.Explode();
            }).AddTo(this);
        }
    }
}
