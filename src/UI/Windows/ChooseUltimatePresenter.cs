/*
 * Presenter for buying ultimates. Both the window's OnApplyed stream and the Apply input route to
 * ApplyUltimate, which asks the active ultimate to buy itself through the game manager and then
 * refreshes the window's info for that ultimate's setting.
 */
using System;
using Architecture;
using Equipment;
using Modifiers;
using UI.Elements;
using UniRx;

namespace UI.Windows
{
    public class ChooseUltimatePresenter : DataWindowPresenter<ChooseUltimateWindow, PlayerStateBehaviour>
    {
        private GameManager gameManager;

        private ChooseUltimatePresenter(ChooseUltimateWindow window, WindowInputManager windowInput,
            WindowsManager windowsManager, GameManager gameManager) :
            base(windowInput, window, windowsManager)
        {
            // Tied to the presenter's disposable, so the subscription lives as long as the
            // presenter does.
            window.OnApplyed.Subscribe(_ => { ApplyUltimate(window); }).AddTo(disposable);
            this.gameManager = gameManager;
        }

        public override void Open(PlayerStateBehaviour player)
        {
            // The window is initialized before base.Open runs, and receives the player only
            // afterwards.
            window.Init(player);
            base.Open(player);
            window.SetPlayer(player);
        }

        public override void Apply()
        {
            // The input path checks for an active ultimate; the OnApplyed path calls ApplyUltimate
            // directly.
            if (window.ActiveUltimate == null)
                return;
            ApplyUltimate(window);
        }

        private void ApplyUltimate(ChooseUltimateWindow window)
        {
            window.ActiveUltimate.TryToBuy(gameManager);
            window.RefreshInfo(window.ActiveUltimate.Setting);
        }
    }
}
