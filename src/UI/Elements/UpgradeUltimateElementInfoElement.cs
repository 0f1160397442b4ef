/*
 * Writes the info label followed by the value rounded to round decimals, e.g. 3.46 with round 1
 * gives the label plus " 3.5", wrapped in a green rich-text tag when upgraded.
 */
using TMPro;
using UnityEngine;

namespace UI.Elements
{
    public class UpgradeUltimateElementInfoElement : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI Info;
        [SerializeField] private int round = 1;

        public void SetInfo(bool isUpgraded, float value, string info)
        {
            var newValue = System.Math.Round(value, round);
            var formattedValue =  isUpgraded ? $"<color=green>{newValue}</color>" : $"{newValue}";
            Info.text = info + " " + formattedValue;
        }
    }
}
