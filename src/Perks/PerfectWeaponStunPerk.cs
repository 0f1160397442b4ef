/*
 * Stuns enemies hit while the player's weapon is in its perfect state. Apply records the player's
 * stun force once. It then filters hits to those that land while IsPerfectAvailable is true. For
 * targets that implement ICommunicate, it asks their behavior manager to stun them for a
 * level-scaled duration, with two sound effects attached to the player's transform.
 */
using System;
using Communicate;
using Models;
using UniRx;
using UnityEngine;
using Custom;

namespace Perks
{
    public class PerfectWeaponStunPerk : Perk<PerfectWeaponStunPerk.Settings, PerkData>
    {
        private float stunForce;


        public PerfectWeaponStunPerk(Settings improvementSettings, PerkData improvementData) :
            base(improvementSettings, improvementData)
        {
        }

        public override float DescriptionValue => CalculateValue();

        public override string Measure => MyMeasure.GetText(MeasureType.Seconds);

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);

            // The stun force is captured once at Apply, so later changes to the stat are not
            // picked up until Apply runs again.
            stunForce = player.StatsManagerPlayer.StunForce.Value;

            // The perfect state is checked when the hit arrives, not when the attack starts.
            player.OnHit.Where(_ => player.WeaponView.IsPerfectAvailable.Value)
                .Subscribe(OnHit)
                .AddTo(disposable);
        }
        
        private void OnHit(DamageResponseData response)
        {
            if (response.RawData.Target is ICommunicate communicate)
            {
                // If the target has no behavior manager, the null-conditional call skips the stun.
                communicate.GetBehaviorManager()?.Stun(((Component)player).transform, stunForce, CalculateValue(),
                    new FmodAudioData[]
                    {
                        new FmodAudioData("SFX/ShieldBlock", ((Component)player).transform),
                        new FmodAudioData("SFX/ShieldStun", ((Component)player).transform)
                    },
                    20f
                );
            }
        }

        private float CalculateValue()
        {
            // The duration is in seconds: 1 at level 1 and 2 at level 3 with the defaults.
            return ImprovementSettings.StunDuration +
                   ImprovementSettings.StunDurationPerLevel * (ImprovementSavableData.Level - 1);
        }
        
        [Serializable]
        public class Settings : PerkSettings
        {
            public float StunDuration = 1f;
            public float StunDurationPerLevel = 0.5f;
        }
    }
}
