/*
 * Gives fully charged melee attacks on enemies a chance to stun the target for a fixed time. Apply
 * passes OnPreMeleeAttack through three filters: full charge, a random roll against
 * CalculateValue, and an EnemyStateBehaviour target. It then asks that enemy's behaviour manager
 * for a stun, using the player's stun force and the settings' StunDuration. Description inserts
 * that duration into the localized text, while DescriptionValue shows the chance.
 */
using Architecture;
using Communicate;
using Custom;
using Models;
using UniRx;
using UnityEngine;

namespace Perks
{
    public class ChargeAttackStunChancePerk : Perk<ChargeAttackStunChancePerk.Settings, PerkData>
    {
        [System.Serializable]
        public class Settings : PerkSettings
        {
            public float CritChance = 50f;
            public float CritChancePerLevel = 10f;
            public float StunDuration = 2f;
        }

        public override float DescriptionValue
        {
            get => CalculateValue();
        }

        public override string Measure
        {
            get => "%";
        }

        public override string Description
        {
            get => string.Format(LocalizationManager.GetText(ImprovementSettings.DescriptionKey), ImprovementSettings.StunDuration);
        }

        public ChargeAttackStunChancePerk(Settings improvementSettings, PerkData improvementData) : base(
            improvementSettings, improvementData)
        {
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);

            player.OnPreMeleeAttack
                .Where(_ => player.Inventory.DynamicWeaponView.Value.AttackCharge.IsMaxValue)
                .Where(_ => Random.Range(1, 101) < CalculateValue())
                .Where(x => x.Target is EnemyStateBehaviour)
                .Select(x => x.Target as EnemyStateBehaviour)
                .Subscribe(x =>
                {
                    var behaviourManager = x.GetBehaviorManager();
                    // Enemies without a behaviour manager are skipped by the null-conditional
                    // call.
                    behaviourManager?.Stun(
                    target: player.transform,
                    force: player.StatsManagerPlayer.StunForce.Value,
                    stunDuration: ImprovementSettings.StunDuration,
                    audioData: new FmodAudioData[]
                    {
                        new FmodAudioData("SFX/ShieldStun", player.transform),
                    },
                    stunRange: 20);
                })
                .AddTo(disposable);
        }

        private float CalculateValue()
        {
            // CritChance and CritChancePerLevel serve here as the stun chance; level 2 gives 50 +
            // 10 = 60.
            return ImprovementSettings.CritChance +
                   ImprovementSettings.CritChancePerLevel * (ImprovementSavableData.Level - 1);
        }
    }
}
