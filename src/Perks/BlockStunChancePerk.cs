/*
 * Gives the player a chance to stun whoever damaged them while they are in the shield state. Apply
 * narrows the player's AfterDamage stream to hits taken in ShieldStatePlayer and sends each one to
 * OnHit. OnHit rolls against CalculateValue and asks the attacker's behaviour manager to stun it.
 * DescriptionValue also reads CalculateValue, so the shown percentage and the rolled chance share
 * one formula.
 */
using Communicate;
using Models;
using UniRx;
using UnityEngine;

namespace Perks
{
    public class BlockStunChancePerk : Perk<BlockStunChancePerk.Settings, PerkData>
    {
        [System.Serializable]
        public class Settings : PerkSettings
        {
            public float StunChance = 20f;
            public float StunChancePerLevel = 10f;
        }

        public override float DescriptionValue
        {
            get => CalculateValue();
        }

        public override string Measure
        {
            get => "%";
        }

        public BlockStunChancePerk(Settings improvementSettings, PerkData improvementData) : base(improvementSettings,
            improvementData)
        {
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);

            player.AfterDamage
                .Where(_ => player.CurrentState.Value is ShieldStatePlayer)
                .Subscribe(OnHit)
                .AddTo(disposable);
        }

        private void OnHit(DamageResponseData response)
        {
            ICommunicate owner = response.RawData.Owner;
            // Unity's integer Random.Range excludes the upper bound, so the roll is 1 to 100. With
            // a chance of 20, rolls 1 to 20 pass and the stun fires, while 21 to 100 return early.
            if (owner is null || Random.Range(1, 101) > CalculateValue())
            {
                return;
            }

            var behaviourManager = owner.GetBehaviorManager();
            // The null-conditional call skips the stun when the attacker has no behaviour manager.
            behaviourManager?.Stun(
                target: player.transform,
                force: player.StatsManagerPlayer.StunForce.Value,
                stunDuration: player.StatsManagerPlayer.StunDuration.Value,
                audioData: new FmodAudioData[]
                {
                    new FmodAudioData("SFX/ShieldBlock", player.transform),
                    new FmodAudioData("SFX/ShieldStun", player.transform),
                },
                stunRange: 20);
        }

        private float CalculateValue()
        {
            // Level 1 gives the base chance, and each further level adds StunChancePerLevel; with
            // defaults, level 3 gives 20 + 10 × 2 = 40.
            return ImprovementSettings.StunChance +
                   ImprovementSettings.StunChancePerLevel * (ImprovementSavableData.Level - 1);
        }
    }
}
