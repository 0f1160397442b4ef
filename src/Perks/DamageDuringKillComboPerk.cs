/*
 * Multiplies the player's damage while a kill combo is running, by an amount that grows with combo
 * size and perk level up to a cap. Apply registers a Multiply modifier on Damage and sets it from
 * the current combo count. Afterwards it updates the modifier and isWorking whenever the count
 * changes. Cancel deletes the modifier.
 */
using Models;
using UniRx;
using UnityEngine;

namespace Perks
{
    public class DamageDuringKillComboPerk : Perk<DamageDuringKillComboPerk.Settings, PerkData>
    {
        [System.Serializable]
        public class Settings : PerkSettings
        {
            public float DamagePerLevel = 0.03f;
            public float DamagePerEnemy = 0.05f;
            public float MaxDamageBuff = 1f;
        }

        public override float DescriptionValue
        {
            // Shown as a percentage, so 0.05 becomes 5 at level 1.
            get => CalculateValue() * 100;
        }

        public override string Measure
        {
            get => "%";
        }

        private readonly ModifiableValueData damageModifier;

        public DamageDuringKillComboPerk(Settings settings, PerkData data) : base(settings, data)
        {
            damageModifier = new ModifiableValueData(GetType(), ModifiableValueData.ModifierType.Multiply);
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);

            player.StatsManagerPlayer.Damage.AddModifier(data: damageModifier);

            // Setting the modifier from the current count keeps it correct if a combo is already
            // running when the perk is applied.
            int killCombo = player.ComboManager.KillCombo.Count.Value;
            UpdateModifier(killCombo);

            player.ComboManager.KillCombo.Count.Subscribe(count =>
            {
                isWorking = count > 0;
                OnAnyChange.OnNext(this);
                UpdateModifier(count);
            }).AddTo(disposable);
        }

        private void UpdateModifier(int killCombo)
        {
            // For example, at level 2 the per-enemy value is 0.05 + 0.03 = 0.08. Five kills give
            // 0.4, so damage is multiplied by 1.4. Fifteen kills give 1.2, which the cap cuts to
            // 1, so damage is multiplied by 2.
            float damage = CalculateValue() * killCombo;
            damage = Mathf.Min(damage, ImprovementSettings.MaxDamageBuff);

            // Adding 1 keeps a zero combo at a neutral multiplier.
            damageModifier.Value = 1f + damage;
        }

        private float CalculateValue()
        {
            return ImprovementSettings.DamagePerEnemy +
                   ImprovementSettings.DamagePerLevel * (ImprovementSavableData.Level - 1);
        }

        public override void Cancel()
        {
            base.Cancel();
            player.StatsManagerPlayer.Damage.DeleteModifier(damageModifier);
        }
    }
}
