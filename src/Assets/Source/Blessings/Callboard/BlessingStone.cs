using Player;
using UI.Windows;
using UnityEngine;
using Zenject;

namespace Blessings
{
    public class BlessingStone : MonoBehaviour, IActionable
    {
        private ChooseBlessingPresenter chooseBlessingPresenter;

        [Inject]
        private void Init(ChooseBlessingPresenter chooseBlessingPresenter)
        {
            this.chooseBlessingPresenter = chooseBlessingPresenter;
        }

        public void Act(GameObject actor)
        {
            var player = actor.GetComponent<PlayerStateBehaviour>();
            chooseBlessingPresenter.Open(player);
        }
    }
}
