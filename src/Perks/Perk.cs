/*
 * Provides the shared base for every perk. It holds the change subject, the working flag,
 * localized name, description and icon lookups, and level handling on top of Improvement. Upgrade
 * and Downgrade move the saved Level within its bounds and then call OnUpgrade, so subclasses can
 * recompute derived values. Subclasses supply DescriptionValue, Measure and the effect wiring in
 * Apply.
 */
using System;
using Custom;
using Player;
using UniRx;
using UnityEngine;
using Architecture;

namespace Perks
{
    public abstract class Perk<TSettings, TData> : Improvement<TSettings, TData>, IPerk
        where TSettings : PerkSettings 
        where TData : PerkData
    {
        /// <summary>
        /// Subclasses set this field and then push through OnAnyChange so listeners can react.
        /// </summary>
        protected bool isWorking;

        private bool isInitiated;
        
        private IDisposable isShowingStream;

        protected Perk(TSettings improvementSettings, TData improvementData) : base(improvementSettings, improvementData)
        {
            // Created here so subclasses can publish through it from the moment Apply runs.
            OnAnyChange = new Subject<IPerk>();
        }

        public abstract float DescriptionValue { get; }

        public abstract string Measure { get; }
        /// <summary>
        /// The default cap is 50. A subclass returning -1 removes the cap in Upgrade.
        /// </summary>
        public virtual int MaxLevel => 50;

        public virtual string Description => LocalizationManager.GetText(ImprovementSettings.DescriptionKey);
        
        public virtual string Name => LocalizationManager.GetText(ImprovementSettings.NameKey);
        public virtual Sprite Icon => ImprovementSettings.Icon;

        public bool IsActive { get; private set; }

        public Subject<IPerk> OnAnyChange { get; set; }
        public bool IsWorking => isWorking;

        public override void Dispose()
        {
            isShowingStream?.Dispose();
            
            base.Dispose();
        }
        
        public void RefreshUpgrade()
        {
            // Reruns the subclass's recompute step without changing the level, for example after
            // the saved data is loaded.
            OnUpgrade();
        }

        public bool CanUpgrade()
        {
            // This compares only against MaxLevel. With MaxLevel -1, it returns false for any
            // non-negative level.
            return ImprovementSavableData.Level < MaxLevel;
        }
        
        public virtual string GetDescription()
        {
            // The result is the description, the rounded value and the unit, separated by spaces,
            // for example "... 20 %".
            return Description + " " + MyFloat.RoundToNearest(DescriptionValue) + " " + Measure;
        }

        public PerkData GetPerkData()
        {
            return ImprovementSavableData;
        }

        public void Upgrade()
        {
            // Upgrading stops at MaxLevel unless MaxLevel is -1, in which case the level keeps
            // rising.
            if (ImprovementSavableData.Level == MaxLevel && MaxLevel != -1)
            {
                return;
            }
            
            ImprovementSavableData.Level++;

            OnUpgrade();
        }

        public void Downgrade()
        {
            // The level is never lowered below 0. At 0, Downgrade returns without calling
            // OnUpgrade.
            if (ImprovementSavableData.Level == 0)
            {
                return;
            }
            
            ImprovementSavableData.Level--;

            // Downgrade reuses the upgrade hook, so subclasses recompute for the lower level too.
            OnUpgrade();
        }

        protected virtual void OnUpgrade()
        {
        }

        /// <summary>
        /// Returns the same object as GetPerkData.
        /// </summary>
        public PerkData SavableData => ImprovementSavableData;
    }
}
