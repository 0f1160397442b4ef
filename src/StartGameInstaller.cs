/*
 * Zenject scene installer for the start menu. It publishes the scene container through
 * DIContainerProvider and binds StartGame, the fade, a WindowsManager, and the broken-saves window
 * with its presenter. It then binds the menu, saves, settings, delete-save and exit windows under
 * uiParent, each with its presenter. Marking the manager and presenters NonLazy makes Zenject
 * build them when the container is built, not on first request.
 */
using UI.General;
using UI.Windows;
using UnityEngine;
using Zenject;

public class StartGameInstaller : MonoInstaller<Custom.SceneInstaller>
{
    [SerializeField]
    private Transform uiParent;
    [SerializeField]
    private StartGame startGame;
    [SerializeField]
    private UIFade uiFade;
    [SerializeField]
    private SavesWindow savesWindow;
    [SerializeField]
    private SettingsWindow settingsWindow;
    [SerializeField]
    private MenuWindow menuWindow;
    [SerializeField]
    private DeleteSaveWindow deleteSaveWindow;
    [SerializeField]
    private ExitWindow exitWindow;

    public override void InstallBindings()
    {
        // The container is published before any binding, so code that reads SceneContainer sees
        // this scene's container.
        Custom.DIContainerProvider.SceneContainer = Container;
        Container.Bind<StartGame>().FromInstance(startGame).AsSingle();

        // A new copy of the uiFade prefab is created under uiParent, and the serialized instance
        // itself is not used.
        Container.Bind<UIFade>().FromComponentInNewPrefab(uiFade).UnderTransform(uiParent).AsSingle();
        Container.BindInterfacesAndSelfTo<WindowsManager>().AsSingle().NonLazy();

        // includeInactive lets Zenject find the broken-saves window even when its object starts
        // disabled.
        Container.BindInterfacesAndSelfTo<BrokenSavesWindow>().FromComponentsInHierarchy(includeInactive: true).AsSingle();
        Container.BindInterfacesAndSelfTo<BrokenSavesWindowPresenter>().AsSingle();

        Utils.Binding.BindWindow<MenuWindow>(Container, menuWindow, uiParent);
        Utils.Binding.BindWindow<SavesWindow>(Container, savesWindow, uiParent);
        Utils.Binding.BindWindow<SettingsWindow>(Container, settingsWindow, uiParent);
        Utils.Binding.BindWindow<DeleteSaveWindow>(Container, deleteSaveWindow, uiParent);
        Utils.Binding.BindWindow<ExitWindow>(Container, exitWindow, uiParent);

        Container.BindInterfacesAndSelfTo<MenuWindowPresenter>().AsSingle().NonLazy();
        Container.BindInterfacesAndSelfTo<SavesWindowPresenter>().AsSingle().NonLazy();
        Container.BindInterfacesAndSelfTo<SettingsWindowPresenter>().AsSingle().NonLazy();
        Container.BindInterfacesAndSelfTo<DeleteSaveWindowPresenter>().AsSingle().NonLazy();
        Container.BindInterfacesAndSelfTo<ExitWindowPresenter>().AsSingle().NonLazy();
    }
}
