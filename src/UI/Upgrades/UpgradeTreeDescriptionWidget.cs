/*
 * Fills the talent description panel for one talent: its name, current-level text, next-level
 * text, price, and which action button and label are shown. Setup builds a level-1 talent from the
 * factory to get the talent's name and its type key. Each step then asks TalentManager whether the
 * player owns that type, and at what level, to pick what to show. Reset clears the panel back to a
 * prompt.
 */
using System;
using Architecture;
using Factories;
using Lean.Localization;
using Managers;
using Storages;
using Talents;
using TMPro;
using UI.Upgrades;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace UI.Upgrades
{
    public class UpgradeTreeDescriptionWidget : MonoBehaviour
    {
        [SerializeField] private Button activateButton;
        [SerializeField] private TextMeshProUGUI nameLabel;
        [SerializeField] private TextMeshProUGUI currentDescription;
        [SerializeField] private TextMeshProUGUI nextLevelDescription;
        [SerializeField] private TextMeshProUGUI price;
        [SerializeField] private TextMeshProUGUI upgradeButtonText;
        [SerializeField, LeanTranslationName] private string currentLevelKey;
        [SerializeField, LeanTranslationName] private string maxLevelKey;
        [SerializeField, LeanTranslationName] private string nextLevelKey;
        [SerializeField, LeanTranslationName] private string upgradeKey;
        [SerializeField, LeanTranslationName] private string selectAndUpgradeKey;
        [SerializeField, LeanTranslationName] private string buyKey;
        
        private TalentStorage settings;
        private PlayersManager playersManager;
        [Inject] private TalentFactory talentFactory;
        [Inject] private TalentManager talentManager;

        [Inject]
        private void Init(TalentStorage settings, PlayersManager playersManager)
        {
            this.settings = settings;
            this.playersManager = playersManager;
        }

        public void Setup(TalentSettings settings)
        {
            var talent = GetTalent(settings);
            nameLabel.text = talent.GetTalentName();
            SetupCurrentLevelDescription(talent);
            SetupNextLevelDescription(talent);
            SetupPrice(talent, settings);
        }

        private ITalent GetTalent(TalentSettings settings)
        {
            // The level-1 instance supplies the name and type key, and doubles as the next-level
            // text when the talent is not owned yet.
            return talentFactory.Create(settings.Name, 1);
        }

        private void SetupCurrentLevelDescription(ITalent talent)
        {
            // If the talent is owned, the owned instance describes itself. Otherwise a level-0
            // instance is built from the stored type name, describing the unbought state.
            var desc = talentManager.HasTalent(talent.SavableData.Type)
                ? talentManager.GetTalent(talent.SavableData.Type).GetDescription()
                : talentFactory.Create(Type.GetType(talent.SavableData.Type), 0).GetDescription();
            currentDescription.text = LocalizationManager.GetText(currentLevelKey) + "\n\n" + desc;
        }

        private void SetupNextLevelDescription(ITalent talent)
        {
            // GetTalent is called before the ownership check, but currentTalent is only used when
            // isExist is true.
            var currentTalent = talentManager.GetTalent(talent.SavableData.Type);
            var isExist = talentManager.HasTalent(talent.SavableData.Type);
            var level = isExist ? currentTalent.GetTalentData().Level : 0;
            // A talent that is owned and can no longer be upgraded shows the max-level text
            // instead of a next-level description.
            if (isExist && !currentTalent.CanUpgrade())
            {
                nextLevelDescription.text = LocalizationManager.GetText(maxLevelKey);
            }
            else
            {
                // Example: owned at level 2 gives the description of a fresh level-3 instance; not
                // owned gives the level-1 talent passed in.
                var desc = isExist
                    ? talentFactory.Create(Type.GetType(talent.SavableData.Type), level + 1).GetDescription()
                    : talent.GetDescription();
                nextLevelDescription.text = LocalizationManager.GetText(nextLevelKey) + "\n\n" + desc;
            }
        }

        private void SetupPrice(ITalent talent, TalentSettings settings)
        {
            var currentTalent = talentManager.GetTalent(talent.SavableData.Type);
            var isExist = talentManager.HasTalent(talent.SavableData.Type);
            var level = isExist ? currentTalent.GetTalentData().Level : 0;
            // Owned at level 0 shows the buy label and hides the activate button. Level 1 or more
            // shows the upgrade label and the button.
            if (isExist)
            {
                if (level == 0)
                {
                    upgradeButtonText.text = LocalizationManager.GetText(buyKey);
                    activateButton.gameObject.SetActive(false);
                }
                else
                {
                    upgradeButtonText.text = LocalizationManager.GetText(upgradeKey);
                    activateButton.gameObject.SetActive(true);
                }

                // A maxed talent repeats the max-level text, blanks the price and returns before
                // any price lookup.
                if (!currentTalent.CanUpgrade())
                {
                    nextLevelDescription.text = LocalizationManager.GetText(maxLevelKey);
                    price.text = "";
                    return;
                }
            }
            else
            {
                upgradeButtonText.text = LocalizationManager.GetText(buyKey);
                activateButton.gameObject.SetActive(false);
            }

            // The price is looked up by the current level: not owned uses GetPrice(0), owned at
            // level 2 uses GetPrice(2).
            var talentPrice = settings.GetPrice(level);
            price.text = string.Format("{0}", talentPrice);
        }

        /// <summary>
        /// Only the texts are cleared; the upgrade label and the activate button keep their last
        /// state.
        /// </summary>
        public void Reset()
        {
            nameLabel.text = LocalizationManager.GetText(selectAndUpgradeKey);
            currentDescription.text = string.Empty;
            nextLevelDescription.text = string.Empty;
            price.text = string.Empty;
        }
    }
}
