/*
 * Heals the player by a share of the gap between the health bar's damage slider and main slider,
 * for damaging hits that land while that gap is open.
 */
using System;
using Zenject;
using Architecture;
using Custom;
using UnityEngine;
using UniRx;
namespace Talents
{
    public class RecoverHPAfterDamageTalent : Talent<RecoverHPAfterDamageTalent.Settings, TalentData>
    {
        public RecoverHPAfterDamageTalent(Settings improvementSettings, TalentData improvementData) : base(improvementSettings, improvementData)
        {
            var sceneContainer = DIContainerProvider.GetSceneContainer(this);
            // Zenject's TryResolve yields null instead of throwing when no HealthSlider is bound.
            healthSlider = sceneContainer.TryResolve<HealthSlider>();
        }

        public override string GetDescription()
        {
            // The localized text is the format string, with the heal share in percent as argument
            // 0: 0.2 per level at level 2 gives 40.
            return
                string.Format(LocalizationManager.GetText(ImprovementSettings.DescriptionLocalizationKey),ImprovementSavableData.GetCoefficient(ImprovementSettings.HealPerLevel) * 100);
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            // Each AfterDamage event opens a window of damaging OnHit events, which closes once
            // the two sliders show the same value.
            player.AfterDamage.SelectManyLatest(damageData =>
                player.OnHit.Where(x => x.IsDamaged).TakeUntil(Observable.EveryUpdate().Where(_ =>
                    Math.Abs(healthSlider.DamageSlider.value - healthSlider.MainSlider.value) < Mathf.Epsilon)))
                .Subscribe(x =>
                {
                    // Example: a gap of 30 at level 2 with 0.2 per level passes 30 × 0.4 = 12 to
                    // ChangeAt; the level is read on every hit.
                    var differenceHp = healthSlider.DamageSlider.value - healthSlider.MainSlider.value;
                    player.StatsManagerPlayer.Health.ChangeAt(differenceHp *
                                                              ImprovementSavableData.GetCoefficient(
                                                                  ImprovementSettings.HealPerLevel));
                }).AddTo(disposable);
        }
        

        public override void Cancel()
        {        
            base.Cancel();
            disposable.Clear();
        }
        
        [System.Serializable]
        public class Settings : TalentSettings
        {
            [Lean.Localization.LeanTranslationName]
            public string DescriptionLocalizationKey;
            public float HealPerLevel = 0.2f;
        }
        
        private HealthSlider healthSlider;
    }
}
