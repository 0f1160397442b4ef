/*
 * Animates the counter bound to gameManager.Exp whenever room experience or event-granted
 * experience is added.
 */
using Architecture;
using Custom;
using DG.Tweening;
using Managers;
using UniRx;
using UnityEngine;
using Zenject;

public class ExpValueAnimation : CurrencyAnimation
{
    protected override ReactiveProperty<int> currencyValue => gameManager.Exp;

    protected override void Initialize()
    {
        roomExpManager.OnAdded.Subscribe(Animate).AddTo(this);
        eventManager.OnExpAdded.Subscribe(Animate).AddTo(this);
    }
}
