/*
 * A Zenject installer for the hub scene. It publishes the container through
 * DIContainerProvider.SceneContainer and hands groups of bindings to static installers. It binds
 * components already in the scene and the serialized windows, and registers presenters as NonLazy
 * singletons. The rune-removal bindings are added only when both of their references are assigned.
 */
using Cinemachine;
using Custom;
using Installers;
using Managers;
using Modifiers;
using Modifiers.Runes;
using UI;
using UI.General;
using UI.Upgrades;
using UI.Windows;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Zenject;

namespace Hub
{
    public class HubInstaller : MonoInstaller
    {
        [SerializeField] ArtifactItem artifactItem;
        [SerializeField] Transform windowsParent;

        [SerializeField] RuneView runeView; 
        
        [SerializeField] LyingEquipmentView lyingEquipmentView;
        
        [SerializeField] UIFade fade;

        [SerializeField] ChooseModifierWindow chooseModifierWindow;
        [SerializeField] UpgradeWeaponWindow upgradeWeaponWindow;
        [SerializeField] UpgradeUltimateWindow upgradeUltimateWindow;

        [SerializeField] ChooseBlessingWindow chooseBlessingsWindow;
        
        [SerializeField] UpgradeTreeWindow upgradeTreeWindow;

        [SerializeField] DescriptionWindow descriptionWindow;
        [SerializeField] ChooseUltimateWindow chooseUltimateWindow;

        [SerializeField] SelectLocationWindow selectLocationWindow;

        [SerializeField] CharacterDescriptionWindow characterDescriptionWindow;
        
        [SerializeField] PauseWindow pauseWindow;

        [SerializeField] CinemachineTargetGroup targetGroup;

        [SerializeField] Camera playerOutlineCamera;
        [SerializeField] RawImage playerOutlineRawImage;

        [SerializeField] SettingsWindow settingsWindow;

        [SerializeField] TrainerWindow trainerWindow;

        [SerializeField] CallboardDemoWindow callboardDemoWindow;
        [SerializeField] CallboardWindow callboardWindow;

        [SerializeField] ExitWindow exitWindow;

        [SerializeField] FoundedItemsWindow foundedItemsWindow;

        [SerializeField] DemoWindow demoWindow;

        [SerializeField] Transform demoWindowParent;

        [SerializeField] RunesPlace runesPlace;
        [SerializeField] RunesRemoverWindow runesRemoverWindow;

        [SerializeField] QuestUIPanel questUIPanel;

        GameObject ui;

        public override void InstallBindings()
        {
            // Set before any binding, so code reaching the container through the provider gets
            // this scene's container.
            DIContainerProvider.SceneContainer = Container;

            // BindInterfacesAndSelfTo also binds every interface the class implements, so Zenject
            // can drive any lifecycle interfaces among them. NonLazy creates the instance at
            // startup rather than on first request.
            Container.BindInterfacesAndSelfTo<ChooseUltimatePresenter>().AsSingle().NonLazy();
            
            // Each shared installer receives the container plus the serialized views and windows
            // it needs; windowsParent goes to those that take windows.
            ModifiableInstaller.Install(Container, runeView, windowsParent, chooseModifierWindow);
            EquipmentInstaller.Install(Container, lyingEquipmentView, windowsParent, upgradeWeaponWindow, upgradeUltimateWindow);
            BlessingsInstaller.Install(Container, windowsParent, chooseBlessingsWindow);
            UpgradeTreeInstaller.Install(Container, windowsParent, upgradeTreeWindow);
            PerkInstaller.Install(Container);
            PlayerInstaller.Install(Container, true);
            UIInstaller.Install(Container, windowsParent, fade, descriptionWindow, pauseWindow, settingsWindow, exitWindow);
            CameraInstaller.Install(Container);
            PlayerEffectsInstaller.Install(Container, playerOutlineCamera, playerOutlineRawImage);
            // Each Create call on ArtifactItem.Factory instantiates a new copy of the artifactItem
            // prefab.
            Container.BindFactory<ArtifactItem, ArtifactItem.Factory>().FromComponentInNewPrefab(artifactItem).AsSingle();
            // FromComponentInHierarchy reuses a component already placed in the scene instead of
            // creating one, and shares it as a single instance.
            Container.Bind<HubManager>().FromComponentInHierarchy().AsSingle();
            Container.Bind<SpawnPointsContainer>().FromComponentInHierarchy().AsSingle();
            Container.Bind<WeatherManager>().FromComponentInHierarchy().AsSingle();
            Container.Bind<RainController>().FromComponentInHierarchy().AsSingle();
            Container.Bind<SnowController>().FromComponentInHierarchy().AsSingle();
            // These are plain classes that Zenject builds through their constructors;
            // HubItemManager, for example, receives an Artifact.Factory this way.
            Container.Bind<HubBirdItem>().AsSingle();
            Container.Bind<HubItemManager>().AsSingle();
            Container.Bind<CampInputManager>().AsSingle();
            Container.Bind<CinemachineTargetGroup>().FromInstance(targetGroup).AsSingle().NonLazy();
            // Makes this installer itself injectable.
            Container.Bind<HubInstaller>().FromInstance(this).AsSingle().NonLazy();
            // Windows go through the BindWindow helper under windowsParent, except demoWindow,
            // which uses demoWindowParent. Each presenter after them is a NonLazy single.
            Container.BindWindow(chooseUltimateWindow, windowsParent);
            
            Container.BindWindow(selectLocationWindow, windowsParent);
            Container.BindWindow(characterDescriptionWindow, windowsParent);
            Container.BindInterfacesAndSelfTo<SelectLocationWindowPresenter>().AsSingle().NonLazy();
            
            Container.Bind<QuestUIPanel>().FromInstance(questUIPanel).AsSingle().NonLazy();
            
            Container.BindWindow(demoWindow, demoWindowParent);
            Container.BindInterfacesAndSelfTo<DemoWindowPresenter>().AsSingle().NonLazy();
            
            Container.BindWindow(trainerWindow, windowsParent);
            Container.BindInterfacesAndSelfTo<TrainerWindowPresenter>().AsSingle().NonLazy();
            
            Container.BindWindow(callboardDemoWindow, windowsParent);
            Container.BindWindow(callboardWindow, windowsParent);
            Container.BindInterfacesAndSelfTo<CallboardDemoWindowPresenter>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<CallboardWindowPresenter>().AsSingle().NonLazy();
            Container.BindWindow(foundedItemsWindow, windowsParent);
            // Unlike the presenters, RoomExpManager has no NonLazy call.
            Container.BindInterfacesAndSelfTo<RoomExpManager>().AsSingle();

            // Both references must be assigned. If either is missing, none of RunesPlace, the
            // remover window or its presenter is bound.
            if (runesPlace != null && runesRemoverWindow != null)
            {
                Container.Bind<RunesPlace>().FromInstance(runesPlace).AsSingle().NonLazy();
                Container.BindWindow(runesRemoverWindow, windowsParent);
                Container.BindInterfacesAndSelfTo<RunesRemoverPresenter>().AsSingle().NonLazy();
            }
        }
    }
}
