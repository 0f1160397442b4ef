/*
 * Registers the scene's services with its Zenject container. Nested installers receive the
 * serialized UI views, windows and parents they need, scene components are found in the hierarchy,
 * and factories are bound for item prefabs. The container is also published through the static
 * DIContainerProvider.SceneContainer, so code that is not injected can resolve scene services.
 * Bindings are only declared here: Zenject creates single instances on first request, except those
 * marked NonLazy, which are built when the container starts.
 */
using Cinemachine;
using Factories;
using FMODUnity;
using Installers;
using Managers;
using Modifiers;
using Modifiers.Runes;
using UI.General;
using UI.Windows;
using UnityEngine;
using Zenject;
using Debug = UnityEngine.Debug;
using Installer = Zenject.Installer;

namespace Custom
{
    public class SceneInstaller : MonoInstaller<SceneInstaller>
    {

        #region SerializeField

        // SceneUIRoot
        [SerializeField] private Transform windowsParent;
        [SerializeField] private Camera playerOutlineCamera;
        [SerializeField] private UnityEngine.UI.RawImage playerOutlineRawImage;
        [SerializeField] private LyingEquipmentView lyingEquipmentView;
        [SerializeField] private RuneView runeView;
        // PlayerUIRoot
        [SerializeField] private ArtifactItem artifactItem;
        [SerializeField] private Potion potion;
        [SerializeField] private PositivePotion positivePotion;
        // Others
        [SerializeField] private Cinemachine.CinemachineTargetGroup targetGroup;
        // Windows
        [SerializeField] private UI.General.UIFade fade;
        [SerializeField] private ChooseModifierWindow chooseModifierWindow;
        [SerializeField] private UpgradeWeaponWindow upgradeWeaponWindow;
        [SerializeField] private UpgradeUltimateWindow upgradeUltimateWindow;
        [SerializeField] private DescriptionWindow descriptionWindow;
        [SerializeField] private PauseWindow pauseWindow;
        [SerializeField] private SettingsWindow settingsWindow;
        [SerializeField] private ExitWindow exitWindow;
        [SerializeField] private DemoWindow demoWindow;
        [SerializeField] private Transform demoWindowParent;
        [SerializeField] private QuestUIPanel questUIPanel;

        #endregion


        #region Top1

        public override void InstallBindings()
        {
            // Set first so the provider points at this scene's container even while the nested
            // installers below are running.
            DIContainerProvider.SceneContainer = Container;


            // SceneUIRoot.prefab
            Installer<HubItemsInstaller>.Install(Container);
            // Each generic Installer form passes its leading type arguments, in order, as
            // construction arguments of the installer named last, so the argument list must match
            // those types one for one.
            Installer<RuneView, Transform, ChooseModifierWindow, ModifiableInstaller>.Install( Container, runeView, windowsParent, chooseModifierWindow );
            Installer<LyingEquipmentView, Transform, UpgradeWeaponWindow, UpgradeUltimateWindow, EquipmentInstaller>.Install( Container, lyingEquipmentView, windowsParent, upgradeWeaponWindow, upgradeUltimateWindow );
            Installer<PerkInstaller>.Install( Container );
            Installer<bool, PlayerInstaller>.Install( Container, true );
            Installer<Transform, UIFade, DescriptionWindow, PauseWindow, SettingsWindow, ExitWindow, UIInstaller>.Install( Container, windowsParent, fade, descriptionWindow, pauseWindow, settingsWindow, exitWindow );
            Installer<Camera, UnityEngine.UI.RawImage, PlayerEffectsInstaller>.Install( Container, playerOutlineCamera, playerOutlineRawImage );
            // FromComponentInHierarchy(true) also searches inactive objects, so these managers
            // resolve even if their GameObject starts disabled; AsSingle shares the one instance
            // found.
            Container.Bind<MapGraphManager>().FromComponentInHierarchy( true ).AsSingle();
            Installer<CameraInstaller>.Install( Container );

            // PlayerUIRoot.prefab
            Utils.Binding.BindFactory<ArtifactItem, ArtifactItem.Factory>( Container, artifactItem );
            Utils.Binding.BindFactory<Potion, Potion.Factory>( Container, potion );
            Utils.Binding.BindFactory<PositivePotion, PositivePotion.Factory>( Container, positivePotion );
            Container.BindInterfacesAndSelfTo<GameObjectFactory>().AsSingle();
            // NonLazy builds the dialogue manager as soon as the container is ready instead of
            // waiting for a consumer.
            Container.BindInterfacesAndSelfTo<CivilianDialogueManager>().AsSingle().NonLazy();
            Container.Bind<EnemyFactory>().AsSingle();
            Container.Bind<WavesManager>().FromComponentInHierarchy( true ).AsSingle();
            Container.Bind<SpawnPointsContainer>().FromComponentInHierarchy( true ).AsSingle();
            Container.Bind<NavMeshManager>().FromComponentInHierarchy( true ).AsSingle();
            Container.Bind<WeatherManager>().FromComponentInHierarchy( true ).AsSingle();
            Container.Bind<RainController>().FromComponentInHierarchy( true ).AsSingle();
            Container.Bind<SnowController>().FromComponentInHierarchy( true ).AsSingle();
            // The target group comes from the serialized field rather than a search, and it is
            // resolved eagerly.
            Container.Bind<CinemachineTargetGroup>().FromInstance( targetGroup ).AsSingle().NonLazy();
            Container.Bind<QuestMapInstaller>().AsSingle().NonLazy();
            Container.Bind<QuestUIPanel>().FromInstance( questUIPanel ).AsSingle();
            Utils.Binding.BindWindow<DemoWindow>( Container, demoWindow, demoWindowParent );
            Container.BindInterfacesAndSelfTo<DemoWindowPresenter>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<RoomExpManager>().AsSingle();
        }
        
        
        private void OnEnable()
        {
            // Re-applied on every enable so the static provider points back at this container when
            // the installer's object is enabled again.
            DIContainerProvider.SceneContainer = Container;
        }

        #endregion

    }
}
