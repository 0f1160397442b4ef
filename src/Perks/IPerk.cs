/*
 * Defines the contract the UI and upgrade code use to read a perk's text, icon and state and to
 * change its level. It also exposes a subject that reports any change in the perk.
 */
using Custom;

namespace Perks
{
    public interface IPerk : IImprovement<Perks.PerkData>
    {
        public float DescriptionValue { get; }
        public string Measure { get; }
        public int MaxLevel { get; }
        public string Description { get; }
        public string Name { get;}
        public UnityEngine.Sprite Icon {  get;}
        public bool IsActive { get; }
        /// <summary>
        /// Perks push themselves into this subject whenever their working state flips.
        /// </summary>
        public UniRx.Subject<IPerk> OnAnyChange { get; }
        public bool IsWorking { get; }

        public void RefreshUpgrade();
        public void Upgrade();
        public void Downgrade();
        public bool CanUpgrade();
        public string GetDescription();

        /// <summary>
        /// Returns the savable data whose Level drives each perk's values.
        /// </summary>
        public PerkData GetPerkData();
    }
}
