/*
 * Zenject calls Init once the panel is injected. Init gathers every UIEquipmentElement below the
 * panel, inactive ones included, gives them the current player, and gives them each new player
 * that OnPlayerChanged sends. UpdateEquipment and the hint fades are called from outside. The
 * fades only join a DOTween Sequence the caller owns and plays.
 */
using System.Linq;
using DG.Tweening;
using Managers;
using UniRx;
using UnityEngine;
using Zenject;

namespace Equipment
{
    // The equipment panel: hands its cells the current player and fades the button hints with the panel.
    public class UIEquipment : MonoBehaviour
    {
        [SerializeField] private CanvasGroup[] buttonHints = new CanvasGroup[0];

        private UIEquipmentElement[] elements = new UIEquipmentElement[0];

        [Inject]
        private void Init(PlayersManager playersManager)
        {
            // The cells are gathered once, before the first SetPlayer, so cells added under the
            // panel later are never updated.
            elements = GetComponentsInChildren<UIEquipmentElement>(true);

            SetPlayer(playersManager.Player);
            // AddTo(this) ties the subscription to the panel's life.
            playersManager.OnPlayerChanged.Subscribe(SetPlayer).AddTo(this);
        }

        public void UpdateEquipment()
        {
            foreach (UIEquipmentElement element in elements)
                element.UpdateElement();
        }

        public void ShowButtonHints(Sequence sequence, float duration) => FadeButtonHints(sequence, 1f, duration);

        public void HideButtonHints(Sequence sequence, float duration) => FadeButtonHints(sequence, 0f, duration);

        private void SetPlayer(PlayerStateBehaviour player)
        {
            if (player == null) return;

            foreach (UIEquipmentElement element in elements)
                element.SetPlayer(player);
        }

        private void FadeButtonHints(Sequence sequence, float alpha, float duration)
        {
            // Joined tweens run in parallel, so all hints fade together alongside the rest of the
            // caller's sequence.
            foreach (CanvasGroup hint in buttonHints.Where(hint => hint != null))
                sequence.Join(hint.DOFade(alpha, duration));
        }
    }
}
