/*
 * Base for all blessings. It wraps the settings and savable data held by Improvement and exposes
 * them through IBlessing. The display name is resolved from the settings' name key through
 * LocalizationManager, and the icon comes straight from settings. SetPlayer must run before any
 * subclass logic reads the player field.
 */
using Architecture;
using Custom;
using Player;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Blessings
{
    public abstract class Blessing<BSettings, BData> : Improvement<BSettings, BData>, IBlessing where BSettings : BlessingSettings where BData : BlessingData
    {
        protected PlayerStateBehaviour player;

        /// <summary>
        /// Property form of GetBlessingData; both return the Improvement's savable data object.
        /// </summary>
        public BlessingData SavableData => ImprovementSavableData;
        
        public Blessing(BSettings improvementSettings, BData improvementData) : base(improvementSettings, improvementData)
        {
        }

        public abstract string GetDescription();

        public virtual void SetPlayer(PlayerStateBehaviour player)
        {
            this.player = player;
        }

        public BlessingData GetBlessingData()
        {
            return ImprovementSavableData;
        }

        public virtual string GetBlessingName()
        {
            return LocalizationManager.GetText(ImprovementSettings.LocalizatonKeyName);
        }

        public virtual Sprite GetIcon()
        {
            return ImprovementSettings.Icon;
        }
    }
}
