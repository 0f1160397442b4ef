/*
 * Keeps a health slider and a trailing damage slider in step with the injected stats. Both
 * sliders' maximums follow the max-health stream, and the health slider jumps to each new health
 * value. The damage slider gets each value only after a fixed delay and then tweens to it, so it
 * briefly shows recent damage. All subscriptions are tied to this component's lifetime.
 */
using System;
using DG.Tweening;
using Managers;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class UIActorManager : MonoBehaviour {
  [SerializeField] private Slider healthSlider;
  [SerializeField] private Slider damageSlider;
  [Inject] private StatsManager statsManager;

  /// <summary>
  /// Seconds the damage slider waits after a health change before it starts moving.
  /// </summary>
  private float animationDamageSliderDelay = 0.7f;
  /// <summary>
  /// Seconds the damage slider's tween takes to reach the new value.
  /// </summary>
  private float animationDamageSliderTime = 0.2f;

  private IDisposable timer;

  protected virtual void Start() {
    // With no health slider assigned, nothing is subscribed, so the damage slider is left as it is
    // too.
    if (healthSlider) {
      statsManager.Health.MaxValue.ObservableValue
        .Subscribe(maxHealth => {
          healthSlider.maxValue = maxHealth;
          damageSlider.maxValue = maxHealth;
        }).AddTo(this);

      ReadOnlyReactiveProperty<float> healthObserver = statsManager.Health.ObservableValue;

      healthObserver
        .Subscribe(health => {
          healthSlider.value = health;
        })
        .AddTo(this);

      // Each health value is re-emitted after the delay, for example 0.7 s later, and then tweened
      // over 0.2 s.
      healthObserver
        .SelectManyLatest(health => Observable
          .Timer(System.TimeSpan.FromSeconds(animationDamageSliderDelay))
          .Select(_ => health))
        .Subscribe(AnimateDamageSlider)
        .AddTo(this);
    }
  }

  private void AnimateDamageSlider(float value) {
    Sequence animationSequence = DOTween.Sequence();

    animationSequence.Append(damageSlider.DOValue(value, animationDamageSliderTime));
    animationSequence.Play();
  }

  public void SetHealthSliderVisibility(bool isVisible) {
    healthSlider.gameObject.SetActive(isVisible);
  }
}
