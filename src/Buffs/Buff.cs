/*
 * Generic base for buffs that tracks the stack level in savable data. Upgrade and DownGrade change
 * Count and then call CountChanged, so each subclass can recompute any values that depend on the
 * level.
 */
using Architecture;
using Custom;
using Player;

namespace Buffs
{
    public abstract class Buff<TSettings, TData> : Improvement<TSettings, TData>, IBuff where TSettings : BuffSettings where TData : BuffData
    {
        public abstract string Description { get; }

        protected abstract void CountChanged();
        
        public BuffData SavableData => ImprovementSavableData;
        
        protected Buff(TSettings improvementSettings, TData improvementData) : base(improvementSettings, improvementData)
        {
        }

        public virtual void Upgrade()
        {
            ImprovementSavableData.Count++;
            CountChanged();
        }

        public virtual void DownGrade()
        {
            // Count is not clamped, so a downgrade from 1 leaves it at 0.
            ImprovementSavableData.Count--;
            CountChanged();
        }

        public string GetBuffName() => LocalizationManager.GetText(ImprovementSettings.LocalizatonKeyName);
    }
}
