/*
 * Boosts damage against stunned targets without touching any stat. Apply subscribes to the
 * player's OnPreHit stream. Each pending hit whose target is a stunned StateBehaviour has its
 * damage multiplied by one plus the per-level coefficient. The subscription is tied to the base
 * class's disposable.
 */
using System;
using Architecture;
using Lean.Localization;
using Models;
using static UniRx.ObservableExtensions;
using static UniRx.DisposableExtensions;

namespace Talents
{
    public class DamageOnStunedTalent : Talent<DamageOnStunedTalent.Settings, TalentData>
    {
        public DamageOnStunedTalent(Settings improvementSettings, TalentData improvementData) : base(improvementSettings, improvementData) { }

        public override string GetDescription()
        {
            return $"{LocalizationManager.GetText(ImprovementSettings.DescriptionLocalizationKey)}: {ImprovementSavableData.GetCoefficient(ImprovementSettings.DamagePerLevel) * 100}%";
        }

        /// <summary>
        /// Nothing to refresh, because the coefficient is read on every hit, so upgrades take
        /// effect on the next hit.
        /// </summary>
        protected override void OnUpgrade() { }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            // AddTo(disposable) binds the subscription's lifetime to the disposable held by the
            // base talent.
            player.OnPreHit.Subscribe(OnPreHitEnemy).AddTo(disposable);
        }

        void OnPreHitEnemy(DamageData damageData)
        {
            if (damageData.Target is StateBehaviour enemy && enemy.IsStunned)
            {
                // For a coefficient of 0.05 the bonus is 1.05, so 100 damage becomes 105; hits on
                // targets that are not stunned pass through unchanged.
                var bonus = 1 + ImprovementSavableData.GetCoefficient(ImprovementSettings.DamagePerLevel);
                damageData.Value *= bonus;
            }
        }

        [Serializable]
        public class Settings : TalentSettings
        {
            [LeanTranslationName]
            public string DescriptionLocalizationKey;
            public float DamagePerLevel = 0.05f;
        }
    }
}
