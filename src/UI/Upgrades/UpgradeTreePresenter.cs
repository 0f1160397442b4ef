/*
 * Connects window input to the upgrade tree window. Apply2 upgrades the selected talent and saves;
 * Apply and Close only save. The window's hide signal turns input off and back on. Apply passes
 * the last selected talent on to the window's OnChoose, and Close tells TalentManager the window
 * closed.
 */
using System;
using Architecture;
using Managers;
using Modifiers;
using Talents;
using UI.Upgrades;
using UI.Windows;
using UniRx;
using UnityEngine;
using Zenject;

namespace UI.Upgrades
{
    public class UpgradeTreePresenter : DataWindowPresenter<UpgradeTreeWindow, PlayerStateBehaviour>
    {
        private TalentSettings currentSettings;

        /// <summary>
        /// These are field-injected after construction, so the constructor only uses them inside
        /// callbacks that run later.
        /// </summary>
        [Inject] private GameManager gameManager;
        [Inject] private TalentManager talentManager;
        
        public UpgradeTreePresenter(UpgradeTreeWindow upgradeTreeWindow, PlayersManager playersManager, WindowInputManager windowInput, WindowsManager windowsManager) : base(windowInput, upgradeTreeWindow, windowsManager)
        {
            // Caches every selection, including the null sent when line hints show, so Apply has
            // something to forward.
            upgradeTreeWindow.OnSelectView.Subscribe(x => { currentSettings = x; });
            // Each input stream is filtered on the window being active, so presses while it is
            // hidden are ignored.
            windowInput.Apply2.Where(_ => window.gameObject.activeInHierarchy).Subscribe(_ =>
                {
                    window.OnUpgradeSelected.OnNext(window.SelectedView.Value);
                    gameManager.SaveAsync(true);
                })
                .AddTo(disposable);
            windowInput.Apply.Where(_ => window.gameObject.activeInHierarchy).Subscribe(_ =>  gameManager.SaveAsync(true)).AddTo(disposable);
            windowInput.Close.Where(_ => window.gameObject.activeInHierarchy).Subscribe(_ => gameManager.SaveAsync(true)).AddTo(disposable);
            // False arrives when the unlock animation starts and disposes input; true arrives when
            // it ends and reinitializes it.
            upgradeTreeWindow.OnWindowHide.Subscribe(status =>
            {
                if (status)
                    windowInput.Initialize();
                else
                    windowInput.Dispose();
            }).AddTo(disposable);
        }

        public override void Close()
        {
            base.Close();
            talentManager.OnWindowClose.OnNext(Unit.Default);
        }

        public override void Apply()
        {
            base.Apply();
            // Skipped when nothing is selected or the selection was cleared to null.
            if (currentSettings != null)
            {
                window.OnChoose.OnNext(currentSettings);
            }
        }
    }
}
