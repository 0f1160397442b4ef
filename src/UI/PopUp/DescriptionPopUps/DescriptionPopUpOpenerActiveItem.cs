/*
 * Fills the active-item description pop-up: it keeps the current player, refreshed whenever the
 * players manager reports a change. On open it swaps the localized defaults for the item's buff
 * descriptions and artifact name, then lets the base opener spawn the pop-up.
 */
using Managers;
using UI.PopUp;
using UniRx;
using UnityEngine;
using Zenject;

namespace UI.PopUp.DescriptionPopUps
{
    public class DescriptionPopUpOpenerActiveItem : PopUpOpener
    {
        private PlayersManager playersManager;
        private PlayerStateBehaviour player;
        
        [Inject]
        private void Init(PlayersManager playersManager)
        {
            this.playersManager = playersManager;
            player = this.playersManager.Player;
            // AddTo(this) ties the subscription to this component's lifetime, so a replaced player
            // is picked up until the component is destroyed.
            this.playersManager.OnPlayerChanged.Subscribe(_ =>
            {
                player = playersManager.Player;
            }).AddTo(this);
        }
        
        public override void Open()
        {
            var text = Architecture.LocalizationManager.GetText(popUpSettings.MainLocalizationKey);
            var header = Architecture.LocalizationManager.GetText(popUpSettings.HeaderLocalizationKey);
            var item = player.ArtifactManager.Actionable.Value;
            if (item != null)
            {
                text = "";
                foreach (var buff in item.Buffs)
                {
                    // Each description is followed by a space, so two buffs give "A B " with a
                    // trailing space.
                    text = text + buff.Description + " ";
                }
                header = player.ResourcesManager.Artifacts[item.ResourceId].Name;
            }
            popUpSettings.SettedText = text;
            popUpSettings.SettedHeaderText = header;
            base.Open();
        }
    }
}
