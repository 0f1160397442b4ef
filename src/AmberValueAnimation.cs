/*
 * Plays the base currency animation for the game manager's progress value, triggered each time
 * progress is added.
 */
using System;
using Custom;
using UnityEngine;
using UniRx;

public class AmberValueAnimation : CurrencyAnimation
{
    protected override ReactiveProperty<int> currencyValue => gameManager.Progress;

    protected override void Initialize()
    {
        eventManager.OnProgressAdded.Subscribe(Animate).AddTo(this);
    }
}
