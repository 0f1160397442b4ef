/*
 * Scene object that, when acted on, hands its configured blessing set to the choose-blessing
 * presenter and opens it for the acting player.
 */
using Player;
using UI.Windows;
using UnityEngine;
using Zenject;

namespace Blessings
{
    public class BlessingStone : MonoBehaviour, IActionable
    {
        [SerializeField] private BlessingSettingsAsset blessings;
        private ChooseBlessingPresenter chooseBlessingPresenter;

        [Inject]
        private void Init(ChooseBlessingPresenter chooseBlessingPresenter)
        {
            this.chooseBlessingPresenter = chooseBlessingPresenter;
        }

        public void Act(GameObject actor)
        {
            var player = actor.GetComponent<PlayerStateBehaviour>();
            // The blessings are set before Open, so the window is filled with this stone's set.
            chooseBlessingPresenter.SetBlessings(blessings);
            chooseBlessingPresenter.Open(player);
        }
    }
}
