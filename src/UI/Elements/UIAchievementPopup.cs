/*
 * SetOutput fills the popup from an output; the reward's type and text depend on the given player.
 * The nested Pool only reparents on spawn, and Zenject's MonoMemoryPool handles activation.
 */
using Achievements;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace UI.Elements
{
    /// <summary>An achievement output shown in full: its icon, its description and its reward.</summary>
    public class UIAchievementPopup : MonoBehaviour
    {
        [SerializeField] private Image icon;
        [SerializeField] private TMP_Text description;
        [SerializeField] private TMP_Text rewardType;
        [SerializeField] private TMP_Text rewardInfo;

        public AchievementOutput Output { get; private set; }

        /// <summary>
        /// The player is only passed to the reward getters.
        /// </summary>
        public void SetOutput(AchievementOutput output, PlayerStateBehaviour player)
        {
            Output = output;
            icon.sprite = output.Icon;
            description.text = output.GetDescription();
            rewardType.text = output.GetRewardTypeName(player);
            rewardInfo.text = output.GetRewardInfo(player);
        }

        /// <summary>Spawns a popup under the given parent.</summary>
        public class Pool : MonoMemoryPool<Transform, UIAchievementPopup>
        {
            protected override void Reinitialize(Transform parent, UIAchievementPopup item)
            {
                // Passing false keeps the popup's local layout under the new parent.
                item.transform.SetParent(parent, false);
            }
        }
    }
}
