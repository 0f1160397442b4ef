/*
 * Stacks crit chance on consecutive melee attacks and drops the stack after a pause. Each
 * pre-melee attack raises hitCount up to MaxHitNumber and adds CalculateValue times hitCount to
 * that attack's CritChance. Each melee attack restarts a Timeout timer, and when it expires
 * hitCount goes back to zero. isWorking and OnAnyChange report the stack to listeners, and
 * GetDescription fills the full text with the cap.
 */
using Architecture;
using Lean.Localization;
using System;
using UniRx;

namespace Perks
{
    public class CritChanceOnAttackPerk : Perk<CritChanceOnAttackPerk.Settings, PerkData>
    {
        [System.Serializable]
        public class Settings : PerkSettings
        {
            [LeanTranslationName]
            public string FullDescriptionKey;
            public float CritChancePerHit = 2f;
            public float CritChancePerLevel = 1f;
            public int MaxHitNumber = 10;
            public float Timeout = 5f;
        }

        public override float DescriptionValue
        {
            get => CalculateValue();
        }

        public override string Measure
        {
            get => "%";
        }

        /// <summary>
        /// Shared by both subscriptions and kept between 0 and MaxHitNumber.
        /// </summary>
        private int hitCount;

        public CritChanceOnAttackPerk(Settings settings, PerkData data) : base(settings, data)
        {
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);

            player.OnPreMeleeAttack
                .Subscribe(x =>
                {
                    // Past the cap the count stays put, so the bonus levels off; MaxHitNumber 10
                    // at level 2 gives at most (2 + 1) × 10 = 30.
                    if (hitCount < ImprovementSettings.MaxHitNumber)
                    {
                        hitCount++;
                    }

                    x.CritChance += CalculateValue() * hitCount;

                    isWorking = hitCount > 0;
                    OnAnyChange.OnNext(this);
                })
                .AddTo(disposable);

            player.OnMeleeAttack
                .SelectManyLatest<DamageResponseData, DamageResponseData>(hit =>
                    Observable.Timer(TimeSpan.FromSeconds(ImprovementSettings.Timeout)).SelectTo(hit).First())
                .Subscribe(_ =>
                {
                    hitCount = 0;

                    isWorking = false;
                    OnAnyChange.OnNext(this);
                })
                .AddTo(disposable);
        }

        private float CalculateValue()
        {
            return ImprovementSettings.CritChancePerHit +
                   ImprovementSettings.CritChancePerLevel * (ImprovementSavableData.Level - 1);
        }

        public override string GetDescription()
        {
            // The arguments fill placeholders 0 to 3 of the localized text: description, per-hit
            // value, unit and hit cap.
            return string.Format(LocalizationManager.GetText(ImprovementSettings.FullDescriptionKey),
                Description,
                DescriptionValue,
                Measure,
                ImprovementSettings.MaxHitNumber);
        }
    }
}
