/*
 * Kills anything with a StateBehaviour that enters the trigger, unless it has a Drowner. It
 * subtracts the target's full current health after a 100 ms delay.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class DeathArea : MonoBehaviour
{
    private void Start()
    {
        gameObject.OnTriggerEnter2DAsObservable().Where(x => !x.TryGetComponent(out Drowner _))
            .Select(x => x.TryGetComponent(out StateBehaviour state) ? state.StatsManager : null).Where(x => x != null)
            .Delay(TimeSpan.FromMilliseconds(100)).Subscribe(x => x.Health.ChangeAt(-x.Health.Value)).AddTo(this);
    }
}
