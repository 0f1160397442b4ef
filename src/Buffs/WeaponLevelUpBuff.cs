/*
 * Raises both equipped weapons one level per stack and tracks the bonus in each view's
 * AdditionalLevel. Apply levels up Count times and Cancel levels down Count times. CountChanged
 * compares the count with preLevel to step once up or down. A missing weapon view is skipped.
 */
using System;
using Custom;
using Player;

namespace Buffs
{
    public class WeaponLevelUpBuff : Buff<WeaponLevelUpBuff.Settings, WeaponLevelUpBuff.Data>
    {
        /// <summary>
        /// The stack count as of the last Apply or CountChanged; it decides whether a change is
        /// growth or shrink.
        /// </summary>
        private int preLevel;

        public WeaponLevelUpBuff(
            Settings settings,
            Data data) : base(settings, data)
        {
        }

        [Serializable]
        public class Settings : BuffSettings
        {
        }

        [Serializable]
        public class Data : BuffData
        {
        }

        public override string Description => string.Format(GetBuffName(), 1);

        protected override void CountChanged()
        {
            // The direction is chosen by comparing with the last seen count, e.g. preLevel 2 and
            // Count 3 give one level up on each weapon.
            if (ImprovementSavableData.Count > preLevel)
            {
                TryLevelUp(player.Inventory.PrimaryWeaponView.Value);
                TryLevelUp(player.Inventory.SecondaryWeaponView.Value);
            }
            else
            {
                TryLevelDown(player.Inventory.PrimaryWeaponView.Value);
                TryLevelDown(player.Inventory.SecondaryWeaponView.Value);
            }

            preLevel = ImprovementSavableData.Count;
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);

            // Recorded before the loop, so the next CountChanged compares against the count just
            // applied.
            preLevel = ImprovementSavableData.Count;
            for (int i = 0; i < ImprovementSavableData.Count; i++)
            {
                TryLevelUp(player.Inventory.PrimaryWeaponView.Value);
                TryLevelUp(player.Inventory.SecondaryWeaponView.Value);
            }
        }


        public override void Cancel()
        {
            base.Cancel();
            for (int i = 0; i < ImprovementSavableData.Count; i++)
            {
                TryLevelDown(player.Inventory.PrimaryWeaponView.Value);
                TryLevelDown(player.Inventory.SecondaryWeaponView.Value);
            }
        }

        private void TryLevelUp(PlayerEquipmentView view)
        {
            if (view != null)
            {
                // Each LevelUp is paired with an AdditionalLevel increment, and each LevelDown
                // with a decrement, so the two move together.
                view.LevelUp(true);
                view.AdditionalLevel++;
            }
        }

        private void TryLevelDown(PlayerEquipmentView view)
        {
            if (view != null)
            {
                view.LevelDown();
                view.AdditionalLevel--;
            }
        }
    }
}
