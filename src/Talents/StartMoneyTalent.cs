/*
 * Adds MoneyPerLevel times the talent level to the player's score two seconds after Apply. This
 * happens only while LocationManager reports IsGeneration, and at most once per life: the saved
 * WasSend flag is set when the grant is scheduled and cleared on OnDied.
 */
using Architecture;
using Custom;
using Managers;
using UnityEngine;
using UniRx;
namespace Talents
{
    public class StartMoneyTalent : Talent<StartMoneyTalent.Settings, StartMoneyTalent.Data>
    {
        public StartMoneyTalent(Settings improvementSettings, Data improvementData, LocationManager locationManager) : 
            base(improvementSettings, improvementData)
        {
            this.locationManager = locationManager;
        }

        public override string GetDescription()
        {
            return $"{LocalizationManager.GetText(ImprovementSettings.DescriptionLocalizationKey)}: {ImprovementSavableData.GetCoefficient(ImprovementSettings.MoneyPerLevel)}";
        }

        /// <summary>
        /// Empty override: nothing is recomputed on level-up, since the amount is read when Apply
        /// runs.
        /// </summary>
        protected override void OnUpgrade()
        {
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);

            Debug.Log(ImprovementSavableData.WasSend == false && locationManager.IsGeneration);
            if (ImprovementSavableData.WasSend == false && locationManager.IsGeneration)
            {
                // Setting the flag before the timer starts keeps a second Apply within the delay
                // from scheduling another grant.
                ImprovementSavableData.WasSend = true;
                // Rounded to a whole amount: 100 per level at level 3 gives 300.
                int money = Mathf.RoundToInt(ImprovementSavableData.GetCoefficient(ImprovementSettings.MoneyPerLevel));
                Observable.Timer(System.TimeSpan.FromSeconds(2)).First().Subscribe(_ =>
                {
                    player.StatsManagerPlayer.Score.Value += money;
                }).AddTo(disposable);
            }
            player.OnDied.Subscribe(_ =>
            {
                ImprovementSavableData.WasSend = false;
            }).AddTo(disposable);
        }
        
        [System.Serializable]
        public class Settings : TalentSettings
        {
            [Lean.Localization.LeanTranslationName]
            public string DescriptionLocalizationKey;
            public float MoneyPerLevel = 100;

        }

        [System.Serializable]
        public class Data : TalentData
        {
            public bool WasSend;
        }
        
        private Managers.LocationManager locationManager;
    }
}
