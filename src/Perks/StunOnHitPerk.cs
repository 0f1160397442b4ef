/*
 * Perk that stuns a target on every HitNumber-th hit in a chain. One OnHit subscription counts
 * hits and fires the stun when the count reaches HitNumber. A merged stream resets the count
 * either after Timeout passes with no further hit or shortly after the count reaches HitNumber,
 * and it reports the working state through OnAnyChange. The stun force is read once on Apply.
 */
using System;
using Architecture;
using Communicate;
using UniRx;

namespace Perks
{
    public class StunOnHitPerk : Perk<StunOnHitPerk.Settings, PerkData>
    {
        private float stunForce;
        private int hitCount;

        public override float DescriptionValue => CalculateValue();

        /// <summary>
        /// The value is a duration in seconds, so a localized seconds label is shown instead of a
        /// percent.
        /// </summary>
        public override string Measure => LocalizationManager.GetText("Measure/Seconds");

        /// <summary>
        /// The localized description must have a format slot, which is filled with the hit count
        /// needed.
        /// </summary>
        public override string Description =>
            $"{string.Format(LocalizationManager.GetText(ImprovementSettings.DescriptionKey), ImprovementSettings.HitNumber)}";

        public StunOnHitPerk(Settings settings, PerkData data) : base(settings, data)
        {
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            // Read once on Apply, so later changes to StunForce do not reach this perk until it is
            // applied again.
            stunForce = player.StatsManagerPlayer.StunForce.Value;
            // Subscribed before the reset streams below, which read hitCount.
            player.OnHit.Subscribe(OnHit).AddTo(disposable);

            // Fires about 10 ms after any hit where the count has reached HitNumber. The delay
            // lets the stun hit finish before the count is reset.
            var lastHitStream = player.OnHit
                .Select(_ => hitCount)
                .Where(x => x >= ImprovementSettings.HitNumber)
                .SelectTo(Unit.Default)
                .Delay(TimeSpan.FromMilliseconds(10));

            Observable.Merge(
                    player.OnHit.SelectManyLatest(_ => Observable.Timer(TimeSpan.FromSeconds(ImprovementSettings.Timeout))
                        .SelectTo(Unit.Default)
                        .Take(1)
                        .TakeUntil(lastHitStream))
                        .Do(_ =>
                        {
                            isWorking = true;
                            OnAnyChange.OnNext(this);
                        }),
                    lastHitStream
                )
                .Subscribe(_ =>
                {
                    isWorking = false;
                    OnAnyChange.OnNext(this);
                    // For example, with HitNumber 3 and Timeout 1s, hits at 0s, 0.5s and 0.9s stun
                    // on the third hit and reset. Hits at 0s and 1.5s reset after the first, so
                    // the second starts a new count.
                    hitCount = 0;
                })
                .AddTo(disposable);
        }

        private void OnHit(DamageResponseData response)
        {
            hitCount++;
            // Equality, not >=, so the stun fires once per chain even though the count is reset a
            // moment later.
            if (hitCount == ImprovementSettings.HitNumber)
            {
                (response.RawData.Target as ICommunicate)?.GetBehaviorManager()?.Stun(player.transform, stunForce,
                    CalculateValue(), new[]
                    {
                        new Models.FmodAudioData("SFX/ShieldBlock", player.transform),
                        new Models.FmodAudioData("SFX/ShieldStun", player.transform)
                    }, 20f);
            }
        }

        private float CalculateValue()
        {
            // Level 1 gives StunDuration; each level above adds StunDurationPerLevel. With the
            // defaults, level 3 gives 1 + 0.5 * 2 = 2 seconds.
            return ImprovementSettings.StunDuration +
                   ImprovementSettings.StunDurationPerLevel * (ImprovementSavableData.Level - 1);
        }
 
        [Serializable]
        public class Settings : PerkSettings
        {
            public float StunDuration = 1f;
            public float StunDurationPerLevel = 0.5f;
            public int HitNumber = 3;
            public float Timeout = 1f;
        }
    }
}
