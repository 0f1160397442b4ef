/*
 * Zenject scene installer for a test room. It publishes its container through DIContainerProvider,
 * then runs the shared sub-installers for hub items, modifiers, equipment, perks, player, UI,
 * player effects and camera, passing them the serialized prefabs, windows and parent they need. It
 * then binds factories for artifacts and potions, the enemy and game-object factories, scene
 * managers found in the hierarchy, the camera target group and the location-selection window.
 * OnEnable publishes the container again whenever the installer's object is enabled.
 */
using Cinemachine;
using Custom;
using Installers;
using Modifiers;
using Modifiers.Runes;
using UI;
using UI.General;
using UI.Windows;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Zenject;

public class TestRoomInstaller : MonoInstaller<SceneInstaller>
{
    [SerializeField]
    private Transform windowsParent;
    
    [SerializeField]
    private PlayerStateBehaviour player;
    
    [SerializeField]
    private Camera playerOutlineCamera;
    
    [SerializeField]
    private RawImage playerOutlineRawImage;
    
    [Header("Interactables")]
    [SerializeField]
    private LyingEquipmentView lyingEquipmentView;

    [SerializeField]
    private RuneView runeView;
    
    [SerializeField]
    private ArtifactItem artifactItem;

    [Header("Potions")]
    [SerializeField]
    private Potion potion;
    
    [SerializeField]
    private PositivePotion positivePotion;
    
    [Header("Enemy")]
    [SerializeField]
    private EnemyStateBehaviour enemy;
    
    [Header("Camera")]
    [SerializeField]
    private CinemachineTargetGroup targetGroup;
    
    [Header("UI")]
    [SerializeField]
    private UIFade fade;

    [SerializeField]
    private ChooseModifierWindow chooseModifierWindow;

    [SerializeField]
    private UpgradeWeaponWindow upgradeWeaponWindow;
    
    [SerializeField]
    private UpgradeUltimateWindow upgradeUltimateWindow;
    
    [SerializeField]
    private DescriptionWindow descriptionWindow;
    
    [SerializeField]
    private PauseWindow pauseWindow;
    
    [SerializeField]
    private SelectLocationWindow selectLocationWindow;
    
    [SerializeField]
    private SettingsWindow settingsWindow;
    
    [SerializeField]
    private ExitWindow exitWindow;
    
    public override void InstallBindings()
    {
        // Assigned before any sub-installer runs, so DIContainerProvider already points at this
        // container during installation.
        DIContainerProvider.SceneContainer = Container;

        Installer<HubItemsInstaller>.Install(Container);
        
        Installer<RuneView, Transform, ChooseModifierWindow, ModifiableInstaller>.Install(Container, runeView, windowsParent, chooseModifierWindow);
        Installer<LyingEquipmentView, Transform,
                UpgradeWeaponWindow, UpgradeUltimateWindow, EquipmentInstaller>.Install(Container, lyingEquipmentView, 
            windowsParent, upgradeWeaponWindow, upgradeUltimateWindow);

        Installer<PerkInstaller>.Install(Container);
        
        Installer<bool, PlayerInstaller>.Install(Container, false);

        // All windows are handed the same windowsParent transform.
        Installer<Transform, UIFade,
            DescriptionWindow, PauseWindow, SettingsWindow,
            ExitWindow, UIInstaller>.Install(Container, windowsParent, fade, descriptionWindow, pauseWindow, settingsWindow, exitWindow);
        
        Installer<Camera, RawImage, PlayerEffectsInstaller>.Install(Container, playerOutlineCamera, playerOutlineRawImage);
        
        Installer<CameraInstaller>.Install(Container);
        
        //Interactables
        Binding.BindFactory<ArtifactItem, ArtifactItem.Factory>(Container, artifactItem);
        
        Binding.BindFactory<Potion, Potion.Factory>(Container, potion);
        Binding.BindFactory<PositivePotion, PositivePotion.Factory>(Container, positivePotion);

        // Makes one shared GameObjectFactory resolvable both by its own type and by each interface
        // it implements.
        Container.BindInterfacesAndSelfTo<Factories.GameObjectFactory>().AsSingle();
        Container.Bind<EnemyFactory>().AsSingle();

        // These are looked up among components already in the scene hierarchy rather than created,
        // so each must exist in the scene.
        Container.Bind<WavesManager>().FromComponentInHierarchy().AsSingle();
        Container.Bind<SpawnPointsContainer>().FromComponentInHierarchy().AsSingle();
        Container.Bind<NavMeshManager>().FromComponentInHierarchy().AsSingle();
        
        // NonLazy resolves this binding when the container starts instead of on first request.
        Container.Bind<CinemachineTargetGroup>().FromInstance(targetGroup).AsSingle().NonLazy();
        
        Binding.BindWindow<SelectLocationWindow>(Container, selectLocationWindow, windowsParent);
    }
    
    /// <summary>
    /// Re-points DIContainerProvider at this scene's container each time the installer's object is
    /// enabled.
    /// </summary>
    private void OnEnable()
    {
        DIContainerProvider.SceneContainer = Container;
    }
}
