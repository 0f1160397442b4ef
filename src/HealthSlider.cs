/*
 * Drives a health bar with two sliders: a main slider that jumps to the current health, and a
 * damage slider that catches up after a delay. Start binds to the current player and binds again
 * on every player change. A per-frame check copies the main slider's value and maximum into the
 * two labels as whole numbers.
 */
using System;
using Sirenix.OdinInspector;
using DG.Tweening;
using Managers;
using UI.General;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using TMPro;

[RequireComponent(typeof(RectTransform))]
public class HealthSlider : StatsSlider
{
    private float animationDamageSliderDelay = 1.5f;
    private float animationDamageSliderTime = 0.5f;
    private float maxSliderLength = 650f;
    [ReadOnly] public Slider DamageSlider;
    [ReadOnly] public TMP_Text CurrentText;
    [ReadOnly] public TMP_Text MaxText;

    [SerializeField] private LayoutElement mask;
    private PlayersManager playersManager;
    private CompositeDisposable playerDisposable = new CompositeDisposable();
    private IDisposable timer;

    /// <summary>
    /// Stays 0 until 0.1 s after Start, so the first health values reach the damage slider at once.
    /// After that it holds animationDamageSliderDelay.
    /// </summary>
    private float animationDelay;

    [Inject]
    private void Init(PlayersManager playersManager)
    {
        this.playersManager = playersManager;
    }

    protected override void Start()
    {
        base.Start();

        if (playersManager.Player != null) SetupPlayer(playersManager.Player);
        playersManager.OnPlayerChanged.Subscribe(_ => SetupPlayer(playersManager.Player))
            .AddTo(this);
            
        Observable.Timer(TimeSpan.FromSeconds(0.1f))
            .Subscribe(_ => animationDelay = animationDamageSliderDelay)
            .AddTo(this);

        Observable.EveryUpdate().Subscribe(_ =>
        {
            if (MainSlider.value.ToString() != CurrentText.text) CurrentText.text = ((int)MainSlider.value).ToString();
            if (MainSlider.maxValue.ToString() != MaxText.text) MaxText.text = ((int)MainSlider.maxValue).ToString();
        }).AddTo(this);
        
        DamageSlider.value = MainSlider.value;
    }

    private void SetupPlayer(PlayerStateBehaviour player)
    {
        // Disposing the previous set stops an earlier player's health streams from still writing
        // to these sliders.
        playerDisposable?.Dispose();
        playerDisposable = new CompositeDisposable();
        
        player.StatsManagerPlayer.Health.MaxValue.ObservableValue
            .Where(x => x > 0)
            .Subscribe(x =>
            {
                // The mask width changes by the difference in max health and stays within 0 to
                // 650. For example, width 300 with the max going from 100 to 120 gives 320.
                mask.minWidth = Mathf.Clamp(mask.minWidth + (x - MainSlider.maxValue), 0, maxSliderLength);
                MainSlider.maxValue = x;
                DamageSlider.maxValue = x;
            })
            .AddTo(playerDisposable);
        
        player.StatsManagerPlayer.Health.ObservableValue
            .Where(x => x >= 0)
            .Subscribe(x => MainSlider.value = x)
            .AddTo(playerDisposable);
        
        // SelectManyLatest restarts the timer on each new health value. Only a value that stays
        // unchanged for animationDelay seconds reaches the damage slider, so rapid hits move it
        // once, to the latest health.
        player.StatsManagerPlayer.Health.ObservableValue
            .SelectManyLatest(health => Observable.Timer(TimeSpan.FromSeconds(animationDelay)).Select(_=>health)).Subscribe(AnimateDamageSlider)
            .AddTo(playerDisposable);
    }

    private void AnimateDamageSlider(float value)
    {
        var sequence = DOTween.Sequence();
        sequence.Append(DamageSlider.DOValue(value, animationDamageSliderTime));
        sequence.Play();
    }
}
