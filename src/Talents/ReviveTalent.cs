/*
 * Revives the player once per life when damage drops health to zero or below, restoring
 * HealPercentPerLevel times the talent level. The WasUsed flag in the saved data blocks further
 * revives until OnDied clears it.
 */
using Architecture;
using Custom;
using UniRx;
namespace Talents
{
    public class ReviveTalent : Talent<ReviveTalent.Settings, ReviveTalent.Data>
    {
        public ReviveTalent(Settings improvementSettings, Data improvementData) : base(improvementSettings, improvementData)
        {
        }

        public override string GetDescription()
        {
            // The per-level value is multiplied by 100 before scaling, so 0.2 at level 2 reads 40.
            return $"{LocalizationManager.GetText(ImprovementSettings.DescriptionLocalizationKey)}: {(ImprovementSavableData.GetCoefficient(ImprovementSettings.HealPercentPerLevel * 100))}% {LocalizationManager.GetText(ImprovementSettings.LocalizatonKeyHP)}";
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            player.AfterDamage.Where(x => player.StatsManagerPlayer.Health.Value <= 0 && !ImprovementSavableData.WasUsed)
                .Subscribe((damageData) =>
                {
                    
                    // Level 2 with 0.2 per level passes 0.4 to Revive, together with the talent
                    // icon.
                    player.Revive(ImprovementSettings.HealPercentPerLevel * ImprovementSavableData.Level, ImprovementSettings.Icon);
                    ImprovementSavableData.WasUsed = true;
                }).AddTo(disposable);
            player.OnDied.Subscribe(_ =>
            {
                ImprovementSavableData.WasUsed = false;
            }).AddTo(disposable);
        }
        
        [System.Serializable]
        public class Settings : TalentSettings
        {
            [Lean.Localization.LeanTranslationName]
            public string LocalizatonKeyHP;
            
            [Lean.Localization.LeanTranslationName]
            public string DescriptionLocalizationKey;
            public float HealPercentPerLevel = 0.2f;
        }

        [System.Serializable]
        public class Data : TalentData
        {
            /// <summary>
            /// Saved with the talent data, so it stays set across Apply and Cancel until OnDied
            /// resets it.
            /// </summary>
            public bool WasUsed;

        }
    }
}
