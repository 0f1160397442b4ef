/*
 * Generic base for levelled talents: it keeps the saved level within the settings' cap and calls
 * the OnUpgrade hook after each level-up or refresh.
 */
using UnityEngine;
namespace Talents
{
    using Custom;

    public abstract class Talent<TSettings, TData> : Player.Improvement<TSettings, TData>, ITalent  where TSettings : 
        TalentSettings where TData : TalentData
    {
        public abstract string GetDescription();
        public float DescriptionValue { get; protected set; }
        public string Measure { get; protected set; }

        public Talent(TSettings improvementSettings, TData improvementData) : base(improvementSettings, improvementData)
        {
            // Copies the cap from the settings into the saved data on every construction, so the
            // data follows the current settings.
            improvementData.MaxLevel = improvementSettings.MaxLevel;
        }
        
        public TalentData SavableData => ImprovementSavableData;

        public TalentData GetTalentData()
        {
            return ImprovementSavableData;
        }

        public string GetTalentName()
        {
            return Architecture.LocalizationManager.GetText(ImprovementSettings.LocalizatonKeyName);
        }
        
        public void Upgrade()
        {
            // MaxLevel -1 means no cap, so Upgrade then always increments.
            if (ImprovementSavableData.Level == ImprovementSettings.MaxLevel && ImprovementSettings.MaxLevel != -1)
            {
                return;
            }
            ImprovementSavableData.Level++;
            OnUpgrade();
        }

        protected virtual void OnUpgrade()
        {
        }
        
        /// <summary>
        /// Reruns OnUpgrade without changing the level.
        /// </summary>
        public void RefreshUpgrade()
        {
            OnUpgrade();
        }

        public bool CanUpgrade()
        {
            // Has no -1 case, so with MaxLevel -1 this returns false at any level of 0 or more.
            return ImprovementSavableData.Level < ImprovementSettings.MaxLevel;
        }
    }
}
