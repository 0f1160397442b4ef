/*
 * Zenject installer for the shared UI. It binds scene-hierarchy singletons for the UI manager,
 * left stick and health slider, plus WindowsManager. It binds a generic WindowPresenter, a UIFade
 * made from its prefab, and the description, pause, settings and exit windows under the parent
 * transform. Each window's presenter is created eagerly.
 */
using UI;
using UI.General;
using UI.Windows;
using UnityEngine;
using Utils;
using Zenject;

namespace Installers
{
    public class UIInstaller : Installer<Transform, UIFade, DescriptionWindow, PauseWindow, 
        SettingsWindow, ExitWindow, UIInstaller>
    {
        private Transform parent;
        private UIFade fade;
        private DescriptionWindow descriptionWindow;
        private PauseWindow pauseWindow;
        private SettingsWindow settingsWindow;
        private ExitWindow exitWindow;
        
        private UIInstaller(Transform parent, UIFade fade, DescriptionWindow descriptionWindow, 
            PauseWindow pauseWindow, SettingsWindow settingsWindow, ExitWindow exitWindow)
        {
            this.parent = parent;
            this.fade = fade;
            this.descriptionWindow = descriptionWindow;
            this.pauseWindow = pauseWindow;
            this.settingsWindow = settingsWindow;
            this.exitWindow = exitWindow;
        }
        
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<WindowsManager>().AsSingle().NonLazy();
            Container.Bind<UIManager>().FromComponentInHierarchy().AsSingle().NonLazy();
            Container.Bind<LeftStick>().FromComponentInHierarchy().AsSingle().NonLazy();
            Container.Bind<HealthSlider>().FromComponentInHierarchy().AsSingle().NonLazy();
            
            // An open generic binding: each closed WindowPresenter<T> a consumer asks for resolves
            // to its own singleton.
            Container.Bind(typeof(WindowPresenter<>)).AsSingle();
            // The fade is instantiated from the prefab as a child of parent, on first request.
            Container.Bind<UIFade>().FromComponentInNewPrefab(fade).UnderTransform(parent).AsSingle();
            
            Binding.BindWindow<DescriptionWindow>(Container, descriptionWindow, parent);
            Binding.BindWindow<PauseWindow>(Container, pauseWindow, parent);
            Binding.BindWindow<SettingsWindow>(Container, settingsWindow, parent);
            Binding.BindWindow<ExitWindow>(Container, exitWindow, parent);

            
            // NonLazy presenters are built when the container starts, so window logic is wired
            // without any caller requesting them.
            Container.BindInterfacesAndSelfTo<DescriptionWindowPresenter>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<PauseWindowPresenter>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<SettingsWindowPresenter>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<ExitWindowPresenter>().AsSingle().NonLazy();
        }
    }
}
