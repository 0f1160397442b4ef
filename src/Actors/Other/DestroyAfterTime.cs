/*
 * Deals one preset hit to a sibling IDamagable a fixed time after Start; without such a component
 * it does nothing.
 */
using System;
using Communicate;
using Models;
using UniRx;
using UnityEngine;

namespace Actors.Other
{
    public class DestroyAfterTime : MonoBehaviour
    {
        [SerializeField] float time;
        [SerializeField] float damage;

        void Start()
        {
            var damagable = GetComponent<IDamagable>();

            if (damagable == null)
                return;
            
            var data = new DamageData(damage, 0, 0, Color.red, transform.position, true, null, null, StateReactionType.Default, default, true, null, DamageSource.None);
            

            // AddTo(this) ties the timer to this component, so destroying the component first
            // cancels the hit.
            Observable.Timer(TimeSpan.FromSeconds(time)).Subscribe(_ =>
            {
                damagable.DealDamage(data);
            }).AddTo(this);
        }
    }
}
