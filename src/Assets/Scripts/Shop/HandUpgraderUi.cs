/*
 * Shows a shop panel that previews the next upgrade of one piece of equipment: its name with the
 * level step, the price, the damage before and after for damaging equipment, and the perk value
 * after one upgrade. Zenject injects the perk factory through Init before Show can build a perk
 * preview. Show activates the panel and fills it from the given equipment view. Close hides the
 * panel again.
 */
using TMPro;
using UnityEngine;
using Zenject;
using Factories;

namespace Assets.Scripts.Shop
{
    public class HandUpgraderUi : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI upgradeNameLevelText;
        [SerializeField]
        private TextMeshProUGUI upgradeDamageText;
        [SerializeField]
        private TextMeshProUGUI upgradePerkText;
        [SerializeField]
        private TextMeshProUGUI priceText;

        PerkFactory perkFactory;

        private const string nameLevel = "{0} Уровень {1} -> {2}";
        private const string damage = "Урон {0} -> {1}";
        private const string perk = "{0} -> {1}";

        [Inject]
        private void Init(PerkFactory perkFactory)
        {
            this.perkFactory = perkFactory;
        }

        public void Show(PlayerEquipmentView equip, int price)
        {
            gameObject.SetActive(true);
            upgradeNameLevelText.text = string.Format(nameLevel, equip.Equipment.Name, equip.Level, equip.Level + 1);
            priceText.text = price.ToString();

            if (equip.Equipment is DamagingEquipment damagingEquipment)
            {
                upgradeDamageText.gameObject.SetActive(true);
                // Damage grows linearly with level, and level 1 gives the unmodified base damage.
                // For example, with Damage 10, DamageModPerLevel 0.1 and Level 3, the old modifier
                // is 0.2 (damage 12) and the new one is 0.3 (damage 13).
                float oldDamageMod = (equip.Level - 1) * damagingEquipment.DamageModPerLevel;
                float oldDamage = damagingEquipment.Damage + (damagingEquipment.Damage * oldDamageMod);

                float newDamageMod = (equip.Level) * damagingEquipment.DamageModPerLevel;
                float newDamage = damagingEquipment.Damage + (damagingEquipment.Damage * newDamageMod);

                upgradeDamageText.text = string.Format(damage, oldDamage, "<color=green>" + newDamage + "</color>");
            }
            else
            {
                upgradeDamageText.gameObject.SetActive(false);
            }

            if (equip.Perk != null)
            {
                upgradePerkText.gameObject.SetActive(true);
                // Upgrade is called on the factory-made instance built from the equipped perk's
                // data, not on equip.Perk itself. The preview value comes from that copy.
                var currentPerkDescr = perkFactory.Create(equip.Perk.GetPerkData());
                currentPerkDescr.Upgrade();

                // Green is used only when Upgrade really raised the level. If the level stays the
                // same, for example when no further upgrade happens, the value is shown in white.
                string greenText = currentPerkDescr.GetPerkData().Level > equip.Perk.GetPerkData().Level ? "<color=green>" : "<color=white>";
                upgradePerkText.text = string.Format(perk, equip.Perk.GetDescription(), greenText + currentPerkDescr.DescriptionValue.ToString() + "</color>" + currentPerkDescr.Measure);
            }
            else
            {
                upgradePerkText.gameObject.SetActive(false);
            }
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
