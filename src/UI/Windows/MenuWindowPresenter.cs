/*
 * Presents the main menu: it confirms the selected item on input and hands control to the saves,
 * settings or exit presenter, closing the menu first in each case. Every handler runs only while
 * the menu object is active in the hierarchy, so input and button events raised while it is hidden
 * are dropped.
 */
using Modifiers;
using Sirenix.Serialization;
using System;
using UniRx;
using UnityEngine;
using Zenject;

namespace UI.Windows
{
    public class MenuWindowPresenter : WindowPresenter<MenuWindow>
    {
        private SavesWindowPresenter savesWindow;
        private SettingsWindowPresenter settingsWindow;
        private ExitWindowPresenter exitWindowPresenter;

        /// <summary>
        /// The other presenters arrive by method injection after construction, so the handlers
        /// below read them only when events fire.
        /// </summary>
        [Inject]
        private void Init(SavesWindowPresenter savesWindow, SettingsWindowPresenter settingsWindow, ExitWindowPresenter exitWindowPresenter)
        {
            this.savesWindow = savesWindow;
            this.settingsWindow = settingsWindow;
            this.exitWindowPresenter = exitWindowPresenter;
        }

        public MenuWindowPresenter(WindowInputManager windowInput, MenuWindow window, WindowsManager windowsManager) : base(windowInput, window, windowsManager)
        {
            // Clear disposes whatever the base constructor registered, leaving only the
            // subscriptions added here.
            disposable.Clear();

            windowInput.Apply
                .Where(_ => window.gameObject.activeInHierarchy)
                .Subscribe(_ => Apply())
                .AddTo(disposable);

            window.OnStartGame
                .Where(_ => window.gameObject.activeInHierarchy)
                .Subscribe(_ =>
                {
                    Close();
                    savesWindow.Open();
                })
                .AddTo(disposable);

            window.OnSettings
                .Where(_ => window.gameObject.activeInHierarchy)
                .Subscribe(_ =>
                {
                    Close();
                    settingsWindow.Open(window);
                })
                .AddTo(disposable);

            window.OnExit
                .Where(_ => window.gameObject.activeInHierarchy)
                .Subscribe(_ =>
                {
                    Close();
                    // The exit presenter receives this menu window in its data.
                    exitWindowPresenter.Open(new ExitWindowPresenter.Data()
                    {
                        Window = window
                    });
                })
                .AddTo(disposable);
        }
    }
} 
