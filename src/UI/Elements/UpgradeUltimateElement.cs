/*
 * Builds a before/after panel for upgrading the player's current ultimate. Init first sets the
 * price line and affordability from the player's score. Then, for each default upgrade data, it
 * spawns one info row in beforeContainer and one in newContainer. The new row shows the value of a
 * Copy(1) when that Id appears in upgradeUltimates, and each such copy is appended to
 * UpgradeDatas. Two passes then apply additional values that one data contributes to rows with
 * other Ids, and a last loop writes every row. The private Data class tracks each row's value,
 * flag and container during these passes.
 */
using System.Collections.Generic;
using System.Linq;
using Architecture;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Elements
{
    public class UpgradeUltimateElement : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI header;
        [SerializeField] private TextMeshProUGUI enoughText;
        [SerializeField] private TextMeshProUGUI priceText;
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private Color enoughColor;
        [SerializeField] private Color notEnoughColor;
        [SerializeField] private UISelectionImage selectionImage;
        [SerializeField] private List<Image> images;
        [SerializeField] private Transform beforeContainer;
        [SerializeField] private Transform newContainer;
        [SerializeField] private UpgradeUltimateElementInfoElement infoElement;
        [SerializeField, LeanTranslationName] private string notEnoughKey;
        [SerializeField, LeanTranslationName] private string enoughKey;

        /// <summary>
        /// Ids containing this text are multiplied by the player's speed, e.g. 1.5 with speed 4
        /// shows 6.
        /// </summary>
        private const string MovementId = "Movement";
        
        private WeaponUltimate.UltimateUpgradeData upgradedData;
        
        /// <summary>
        /// Init appends to this list without clearing it.
        /// </summary>
        public List<WeaponUltimate.UltimateUpgradeData> UpgradeDatas;
        
        public UISelectionImage SelectionImage => selectionImage;

        public void Init(PlayerStateBehaviour player, List<WeaponUltimate.UltimateUpgradeData> defaultUltimates, Sprite icon,
            List<WeaponUltimate.UltimateUpgradeData> upgradeUltimates, int price)
        {
            List<Data> datas = new List<Data>();
            var score = player.StatsManagerPlayer.Score.Value;
            priceText.text = "x" + price;
            // A score equal to the price counts as enough. With score 3 and price 5, the panel is
            // dimmed to 0.7 alpha, made non-interactable and shown without a selection image.
            enoughText.text = score < price ? LocalizationManager.GetText(notEnoughKey) : LocalizationManager.GetText(enoughKey);
            enoughText.color = score < price ? notEnoughColor : enoughColor;
            canvasGroup.alpha = score < price ? 0.7f : 1;
            canvasGroup.interactable = score >= price;
            selectionImage.enabled = score >= price;

            header.text = player.UltimateManager.WeaponUltimate.Name;
            images.ForEach(x => x.sprite = icon);

            foreach (var ultimate in defaultUltimates)
            {
                var element = Instantiate(infoElement, beforeContainer);

                float value = ultimate.Value();
                string info = ultimate.Info;
                bool isUpgraded = false;

                if (ultimate.Id.Contains(MovementId))
                {
                    value *= player.StatsManagerPlayer.Speed.Value;
                }
                
                datas.Add(new Data(element, false, value, info, ultimate, beforeContainer));

                // When the Id is not upgraded, value and info still hold the before-row numbers,
                // so the new row repeats them.
                element = Instantiate(infoElement, newContainer);
                
                if (upgradeUltimates.Select(x => x.Id).Contains(ultimate.Id))
                {
                    var upgrade = ultimate.Copy(1);
                    UpgradeDatas.Add(upgrade);
                    value = upgrade.Value();
                    info = upgrade.Info;
                    
                    if (ultimate.Id.Contains(MovementId))
                    {
                        value *= player.StatsManagerPlayer.Speed.Value;
                    }

                    isUpgraded = true;
                }
                
                // The new row keeps the original data, not the copy, as UpgradeData, and the later
                // passes read that data.
                datas.Add(new Data(element, isUpgraded, value, info, ultimate, newContainer));
            }

            // Each upgraded new row whose data uses additional values affects every new row whose
            // Id equals Ids[i]. Those rows are marked upgraded and set to their own base Value()
            // plus additional value i, taken from Copy(1) when Level is 0. E.g. base 10 plus 2
            // gives 12; this replaces any earlier value, including the speed scaling.
            foreach (var element in datas)
            {
                if (element.UpgradeData.UseAdditional && element.Container == newContainer && element.IsUpgraded)
                {
                    for (int i = 0; i < element.UpgradeData.AdditionalValuesCount; i++)
                    {
                        datas.Where(x => x.Container == newContainer && x.UpgradeData.Id.Equals(element.UpgradeData.Ids[i])).ToList().ForEach(x =>
                        {
                            x.IsUpgraded = true;
                            var value = element.UpgradeData.Level == 0 ? element.UpgradeData.Copy(1).Value(i) : element.UpgradeData.Value(i);
                            x.Value = x.UpgradeData.Value() + value;
                        });
                    }
                }
            }
            
            // Before rows are never upgraded, so each before row with additional values adds
            // Value(i) to matching rows in both containers. This runs after the replacing pass, so
            // a new row set to 12 there ends at 14 with an addition of 2.
            foreach (var element in datas)
            {
                if (element.UpgradeData.UseAdditional && element.Container == beforeContainer && !element.IsUpgraded)
                {
                    for (int i = 0; i < element.UpgradeData.AdditionalValuesCount; i++)
                    {
                        var valueData = datas.Where(x =>  x.UpgradeData.Id.Equals(element.UpgradeData.Ids[i])).ToList();
                        var value = element.UpgradeData.Value(i);
                        valueData.ForEach(x => x.Value += value);
                    }
                }
            }

            foreach (var element in datas)
            {
                element.Element.SetInfo(element.IsUpgraded, element.Value, element.Info);
            }
        }

        /// <summary>
        /// A class rather than a struct, so the ForEach lambdas change the entries stored in datas.
        /// </summary>
        private class Data
        {
            public UpgradeUltimateElementInfoElement Element;
            public bool IsUpgraded;
            public float Value;
            public string Info;
            public WeaponUltimate.UltimateUpgradeData UpgradeData;
            public Transform Container;

            public Data(UpgradeUltimateElementInfoElement element, bool isUpgraded, float value, string info, 
                WeaponUltimate.UltimateUpgradeData upgradeData, Transform container)
            {
                Element = element;
                IsUpgraded = isUpgraded;
                Value = value;
                Info = info;
                UpgradeData = upgradeData;
                Container = container;
            }
        }
    }
}
