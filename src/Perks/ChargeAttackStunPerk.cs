/*
 * Makes fully charged melee hits stun the struck target, with a stun time that grows with perk
 * level. Apply reads the player's stun force once and subscribes to OnMeleeAttack, filtered by
 * full weapon charge. OnHit looks up the target's behaviour manager and requests a stun lasting
 * CalculateValue seconds. Measure returns the localized seconds unit to match that value.
 */
using Communicate;
using Custom;
using Models;
using UniRx;
using UnityEngine;

namespace Perks
{
    public class ChargeAttackStunPerk : Perk<ChargeAttackStunPerk.Settings, PerkData>
    {
        [System.Serializable]
        public class Settings : PerkSettings
        {
            public float StunDuration = 1f;
            public float StunDurationPerLevel = 0.5f;
        }

        private float stunForce;

        public override float DescriptionValue
        {
            get => CalculateValue();
        }

        public override string Measure
        {
            get => MyMeasure.GetText(MeasureType.Seconds);
        }

        public ChargeAttackStunPerk(Settings improvementSettings, PerkData improvementData) : base(improvementSettings,
            improvementData)
        {
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);

            // This is read once at Apply, so later changes to the player's stun force do not reach
            // this perk until it is applied again.
            stunForce = player.StatsManagerPlayer.StunForce.Value;

            player.OnMeleeAttack
                .Where(_ => player.WeaponView.AttackCharge.IsMaxValue)
                .Subscribe(OnHit)
                .AddTo(disposable);
        }

        private void OnHit(DamageResponseData response)
        {
            // A target that does not implement ICommunicate cannot provide a behaviour manager, so
            // the hit is ignored.
            if (response.RawData.Target is not ICommunicate target)
            {
                return;
            }

            var behaviourManager = target.GetBehaviorManager();
            // When the target has no behaviour manager, no stun is requested.
            if (behaviourManager is null)
            {
                return;
            }

            behaviourManager.Stun(target: player.transform, force: stunForce, stunDuration: CalculateValue(), audioData: new FmodAudioData[]
            {
                new FmodAudioData("SFX/ShieldBlock", player.transform),
                new FmodAudioData("SFX/ShieldStun", player.transform),
            },
            stunRange: 20);
        }

        private float CalculateValue()
        {
            // Level 1 gives 1 second; level 3 gives 1 + 0.5 × 2 = 2 seconds.
            return ImprovementSettings.StunDuration +
                   ImprovementSettings.StunDurationPerLevel * (ImprovementSavableData.Level - 1);
        }
    }
}
