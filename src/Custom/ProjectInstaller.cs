/*
 * Registers the game's project-wide services with the Zenject container and seeds the starting map
 * layout. InstallBindings binds the inspector-assigned settings and storage objects as single
 * instances and looks up GameManager and a few other components that already exist in the
 * hierarchy. It also registers the managers, factories and controllers, marking many as NonLazy so
 * they are built when the container starts instead of on first request, and it instantiates UI
 * prefabs. TransitionsFade and SaveManager are reused when an object of that type already exists.
 * Finally it builds an eleven-room MapData with paired exits, binds it, and publishes the
 * container through DIContainerProvider.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Achievements;
using Architecture;
using Blessings;
using Buffs;
using Effects.Base;
using Factories;
using InsaneScatterbrain.MapGraph;
using Managers;
using Modifiers;
using Player;
using Quests;
using ScrObj;
using Storages;
using UI.General;
using UnityEngine;
using Utils;
using Zenject;
using Object = UnityEngine.Object;

namespace Custom
{
    /// <summary>
    /// As a MonoInstaller, this component has its InstallBindings called by the Zenject context it
    /// is attached to, and every field below is filled in the inspector.
    /// </summary>
    public class ProjectInstaller : MonoInstaller<ProjectInstaller>
    {
        /// <summary>
        /// Settings objects; each is bound below as the single instance of its type, so every
        /// injected consumer receives this exact reference.
        /// </summary>
        [SerializeField] private ModifiersSlotsSettings modifierSlotsSettings;

        [SerializeField] private EffectsSettings effectsSettings;

        [SerializeField] private RuneSettings runeSettings;

        [SerializeField] private UpgradeTreeSettings upgradeTreeSettings;
        [SerializeField] private PlayersSettings playersSettings;
        [SerializeField] private RandomSettings randomSettings;
        /// <summary>
        /// Storage objects, bound the same way as the settings above.
        /// </summary>
        [SerializeField] private BuffStorage buffStorage;
        [SerializeField] private PerkStorage perkStorage;
        [SerializeField] private TalentStorage talentStorage;
        [SerializeField] private AchievementStorage achievementStorage;
        [SerializeField] private BlessingStorage blessingStorage;
        [SerializeField] private QuestStorage questStorage;
        [SerializeField] private DayCycleSettings dayCycleSettings;
        [SerializeField] private HintsSettings hintsSettings;

        /// <summary>
        /// Teleport and ButtonHint are bound straight from these references rather than created by
        /// the container.
        /// </summary>
        [SerializeField] private Teleport teleport;

        [SerializeField] private ButtonHint buttonHint;

        /// <summary>
        /// Prefabs for TransitionsFade and SaveManager, instantiated only when no object of that
        /// type is found at install time.
        /// </summary>
        [SerializeField] private TransitionsFade transitionsFade;
        [SerializeField] private SaveManager saveManager;

        [SerializeField] private PostProcessManager postProcessManager;

        /// <summary>
        /// Prefabs that InstallBindings instantiates through FromComponentInNewPrefab.
        /// </summary>
        [SerializeField] private ProjectCanvas mainCanvas;
        [SerializeField] private AskWindow askWindow;

        [SerializeField] private CutscenesStorage cutscenesStorage;
        /// <summary>
        /// Prefab that AmberObject.Factory instantiates for each created object.
        /// </summary>
        [SerializeField] private AmberObject amberObject;

        [SerializeField] private StoryDialoguesStorage storyDialoguesStorage;

        public override void InstallBindings()
        {
            // Zenject resolves nothing while bindings are being declared, so the order of these
            // lines has no effect on what gets injected.
            Container.Bind<ModifiersSlotsSettings>().FromInstance(modifierSlotsSettings).AsSingle();
            Container.Bind<EffectsSettings>().FromInstance(effectsSettings).AsSingle();
            Container.Bind<RuneSettings>().FromInstance(runeSettings).AsSingle();
            Container.Bind<UpgradeTreeSettings>().FromInstance(upgradeTreeSettings).AsSingle();
            Container.Bind<HintsSettings>().FromInstance(hintsSettings).AsSingle();
            Container.Bind<PlayersSettings>().FromInstance(playersSettings).AsSingle();
            Container.Bind<RandomSettings>().FromInstance(randomSettings).AsSingle();
            Container.Bind<DayCycleSettings>().FromInstance(dayCycleSettings).AsSingle();

            Container.Bind<BuffStorage>().FromInstance(buffStorage).AsSingle();
            Container.Bind<PerkStorage>().FromInstance(perkStorage).AsSingle();
            Container.Bind<TalentStorage>().FromInstance(talentStorage).AsSingle();
            Container.Bind<AchievementStorage>().FromInstance(achievementStorage).AsSingle();
            Container.Bind<StoryDialoguesStorage>().FromInstance(storyDialoguesStorage).AsSingle();
            Container.Bind<BlessingStorage>().FromInstance(blessingStorage).AsSingle();
            Container.Bind<CutscenesStorage>().FromInstance(cutscenesStorage).AsSingle();
            Container.Bind<QuestStorage>().FromInstance(questStorage).AsSingle();
            Container.Bind<Teleport>().FromInstance(teleport).AsSingle();
            // This binding has no AsSingle, but FromInstance still hands out this same object to
            // every consumer.
            Container.Bind<ButtonHint>().FromInstance(buttonHint);
            Container.Bind<PostProcessManager>().FromInstance(postProcessManager).AsSingle();

            // FromComponentInHierarchy finds an existing GameManager component instead of creating
            // one, and BindInterfacesAndSelfTo also registers it under every interface it
            // implements.
            Container.BindInterfacesAndSelfTo<GameManager>().FromComponentInHierarchy().AsSingle();

            Container.BindInterfacesAndSelfTo<FPSDisplay>().FromComponentInHierarchy().AsSingle();
            // The fully qualified name selects the Input System's UI input module component, which
            // is also looked up in the hierarchy.
            Container.BindInterfacesAndSelfTo<UnityEngine.InputSystem.UI.InputSystemUIInputModule>().FromComponentInHierarchy().AsSingle();
            // NonLazy services are constructed as soon as the container starts, so they run even
            // if nothing injects them.
            Container.BindInterfacesAndSelfTo<GlobalEventManager>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<CutsceneManager>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<StoryDialoguesController>().AsSingle().NonLazy();
            Container.Bind<ResourcesManager>().AsSingle().NonLazy();
            Container.Bind<PlayersManager>().AsSingle().NonLazy();
            Container.Bind<AudioManagerFmod>().AsSingle().NonLazy();
            Container.Bind<DeviceManager>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<StatisticManager>().AsSingle().NonLazy();
            Container.Bind<MouseCursorManager>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<LocationManager>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<WindowInputManager>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<AchievementManager>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<EventSystemHandler>().AsSingle().NonLazy();
            // These bindings have no NonLazy, so each object is created on the first request for
            // it.
            Container.Bind<PlayerInput>().AsSingle();
            Container.Bind<DayCycleManager>().AsSingle();
            Container.Bind<CutsceneInputManager>().AsSingle();
            Container.Bind<StoryDialogueInputManager>().AsSingle();

            Container.Bind<EffectFactory>().AsSingle();
            // The class is written with its full name because the imported Utils namespace would
            // otherwise make the name ambiguous.
            Container.Bind<Effects.Base.Utils>().AsSingle();
            Container.Bind<BuffFactory>().AsSingle();
            Container.Bind<BlessingFactory>().AsSingle();
            Container.Bind<ModifierFactory>().AsSingle();
            Container.Bind<PerkFactory>().AsSingle();
            Container.Bind<TalentFactory>().AsSingle();
            Container.Bind<AchievementFactory>().AsSingle();
            Container.Bind<TalentManager>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<UnlockManager>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<TrainingDialogueController>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<DialogueController>().AsSingle().NonLazy();

            //Steam
            Container.BindInterfacesAndSelfTo<MySteamManager>().AsSingle().NonLazy();

            #region Quests

            Container.Bind<QuestFactory>().AsSingle();
            Container.BindInterfacesAndSelfTo<QuestManager>().AsSingle().NonLazy();

            #endregion

            #region Recipes

            // Registers Artifact.Factory, whose Create takes a buff collection, a Rarity, a bool
            // and a string in that order and returns a new Artifact; the potion factory below uses
            // the same parameter list.
            Container.BindFactory<IEnumerable<Buff<BuffSettings, BuffData>>, Rarity, bool, string, Artifact, Artifact.Factory>();
            Container.BindFactory<IEnumerable<Buff<BuffSettings, BuffData>>, Rarity, bool, string, ArtifactPotion, ArtifactPotion.Factory>();
            // A consumer asking for IFactory<ButtonHint> gets ButtonHint.Factory, which is
            // separate from the single ButtonHint instance bound above.
            Container.BindIFactory<ButtonHint>().FromFactory<ButtonHint.Factory>();

            #endregion

            #region UI

            Container.BindInterfacesAndSelfTo<AOERadiusManager>().AsSingle().NonLazy();
            // Objects made by AmberObject.Factory come from the amberObject prefab.
            Container.BindFactory<AmberObject, AmberObject.Factory>().FromComponentInNewPrefab(amberObject).AsSingle();
            // FindObjectOfType searches the loaded scenes. If a TransitionsFade already exists it
            // is bound as is; otherwise the prefab is instantiated, so only one copy is ever
            // bound.
            var transitionsFadePreviouslyCreated = Object.FindObjectOfType<TransitionsFade>();
            if (transitionsFadePreviouslyCreated == null)
                Container.Bind<TransitionsFade>().FromComponentInNewPrefab(transitionsFade).AsSingle();
            else Container.Bind<TransitionsFade>().FromInstance(transitionsFadePreviouslyCreated).AsSingle();

            // SaveManager follows the same reuse rule, and because it is NonLazy it is created or
            // picked up at startup together with its interfaces.
            var saveManagerPreviouslyCreated = Object.FindObjectOfType<SaveManager>();
            if (saveManagerPreviouslyCreated == null)
                Container.BindInterfacesAndSelfTo<SaveManager>().FromComponentInNewPrefab(saveManager).AsSingle().NonLazy();
            else Container.BindInterfacesAndSelfTo<SaveManager>().FromInstance(saveManagerPreviouslyCreated).AsSingle().NonLazy();

            // NonLazy makes the canvas prefab instantiate at startup.
            Container.Bind<ProjectCanvas>().FromComponentInNewPrefab(mainCanvas).AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<ProjectWindowsManager>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<AskWindowPresenter>().AsSingle().NonLazy();
            // AskWindow has no NonLazy, so its prefab is instantiated only when something first
            // needs it.
            Container.Bind<AskWindow>().FromComponentInNewPrefab(askWindow).AsSingle();

            #endregion
            
            //data
            var startCell = new MapRoom(new RectInt(90, 0, 28, 58));
            // The start room spans x 90..117 and y 0..57, twice the height of a standard 28×28
            // room. It is marked visited before the map is handed out, and it is kept in a
            // variable because it is also used as CurrentRoom.
            startCell.SetVisited();
            // Rooms sit on a grid with a 30-unit step, made of a 28-unit room plus a 2-unit gap,
            // and 58-unit rooms span two cells; for example, (60,30) is the cell above (60,0). The
            // list order matters because exits below are assigned by index, with the start room at
            // index 3.
            var roomData = new List<MapRoom>
            {
                new MapRoom(new RectInt(0, 90, 28, 28))
                {
                    // This room at (0,90) is given a PointOfBoss built from null, and its only
                    // exit leads to the room at (0,60).
                    POB = new MapRoom.PointOfBoss(null)
                },
                new MapRoom(new RectInt(0, 0, 58, 58))
                {
                    IsQuestRoom = false
                },
                new MapRoom(new RectInt(60, 0, 28, 28)),
                startCell,
                new MapRoom(new RectInt(60, 30, 28, 28)),
                new MapRoom(new RectInt(0, 60, 28, 28)),
                new MapRoom(new RectInt(30, 60, 28, 28))
                {
                    IsQuestRoom = false
                },
                new MapRoom(new RectInt(60, 60, 28, 28)),
                new MapRoom(new RectInt(90, 60, 28, 28)),
                new MapRoom(new RectInt(30, 90, 58, 28)),
                new MapRoom(new RectInt(90, 90, 28, 28))
                {
                    IsQuestRoom = false
                },
            };

            // Exits are attached only after the list is complete, because each target is looked up
            // in it. Each exit holds a point on the source side of the gap, a point on the target
            // side, and the target room found by Bounds.position. First throws if no room has that
            // position, so moving a room means updating these lookups.
            roomData[0].Exits = new List<MapRoom.Exit>
            {
                new MapRoom.Exit(new Vector2Int(14, 90), new Vector2Int(14, 88),
                    roomData.First(x => x.Bounds.position == new Vector2Int(0, 60))),
            };
            // The large room covers two cells on each axis, so it has two exits east, at y 38 to
            // (60,30) and at y 14 to (60,0), plus one north at x 14.
            roomData[1].Exits = new List<MapRoom.Exit>
            {
                new MapRoom.Exit(new Vector2Int(57, 38), new Vector2Int(60, 38),
                    roomData.First(x => x.Bounds.position == new Vector2Int(60, 30))),
                new MapRoom.Exit(new Vector2Int(58, 14), new Vector2Int(60, 14),
                    roomData.First(x => x.Bounds.position == new Vector2Int(60, 0))),
                new MapRoom.Exit(new Vector2Int(14, 58), new Vector2Int(14, 60),
                    roomData.First(x => x.Bounds.position == new Vector2Int(0, 60))),
            };
            // Every exit has a mirror in its target with the two points swapped. For example,
            // (87,21)→(90,21) here is matched by (90,21)→(87,21) in the start room, and the 26
            // exits form 13 such pairs.
            roomData[2].Exits = new List<MapRoom.Exit>
            {
                new MapRoom.Exit(new Vector2Int(87, 21), new Vector2Int(90, 21),
                    roomData.First(x => x.Bounds.position == new Vector2Int(90, 0))),
                new MapRoom.Exit(new Vector2Int(60, 14), new Vector2Int(58, 14),
                    roomData.First(x => x.Bounds.position == new Vector2Int(0, 0))),
                new MapRoom.Exit(new Vector2Int(74, 28), new Vector2Int(74, 30),
                    roomData.First(x => x.Bounds.position == new Vector2Int(60, 30))),
            };
            // The start room's exits are set through the startCell variable, which refers to the
            // same object as roomData[3].
            startCell.Exits = new List<MapRoom.Exit>
            {
                new MapRoom.Exit(new Vector2Int(90, 21), new Vector2Int(87, 21),
                    roomData.First(x => x.Bounds.position == new Vector2Int(60, 0))),
                new MapRoom.Exit(new Vector2Int(103, 57), new Vector2Int(103, 60),
                    roomData.First(x => x.Bounds.position == new Vector2Int(90, 60))),
            };
            roomData[4].Exits = new List<MapRoom.Exit>
            {
                new MapRoom.Exit(new Vector2Int(60, 38), new Vector2Int(57, 38),
                    roomData.First(x => x.Bounds.position == new Vector2Int(0, 0))),
                new MapRoom.Exit(new Vector2Int(74, 30), new Vector2Int(74, 28),
                    roomData.First(x => x.Bounds.position == new Vector2Int(60, 0))),
            };
            roomData[5].Exits = new List<MapRoom.Exit>
            {
                new MapRoom.Exit(new Vector2Int(14, 88), new Vector2Int(14, 90),
                    roomData.First(x => x.Bounds.position == new Vector2Int(0, 90))),
                new MapRoom.Exit(new Vector2Int(14, 60), new Vector2Int(14, 58),
                    roomData.First(x => x.Bounds.position == new Vector2Int(0, 0))),
                new MapRoom.Exit(new Vector2Int(28, 74), new Vector2Int(30, 74),
                    roomData.First(x => x.Bounds.position == new Vector2Int(30, 60))),
            };
            roomData[6].Exits = new List<MapRoom.Exit>
            {
                new MapRoom.Exit(new Vector2Int(51, 87), new Vector2Int(51, 90),
                    roomData.First(x => x.Bounds.position == new Vector2Int(30, 90))),
                new MapRoom.Exit(new Vector2Int(57, 73), new Vector2Int(60, 73),
                    roomData.First(x => x.Bounds.position == new Vector2Int(60, 60))),
                new MapRoom.Exit(new Vector2Int(30, 74), new Vector2Int(28, 74),
                    roomData.First(x => x.Bounds.position == new Vector2Int(0, 60))),
            };
            roomData[7].Exits = new List<MapRoom.Exit>
            {
                new MapRoom.Exit(new Vector2Int(60, 73), new Vector2Int(57, 73),
                    roomData.First(x => x.Bounds.position == new Vector2Int(30, 60))),
                new MapRoom.Exit(new Vector2Int(87, 73), new Vector2Int(90, 73),
                    roomData.First(x => x.Bounds.position == new Vector2Int(90, 60))),
            };
            // The room at (90,60) links down to the start room at (90,0); its exit
            // (103,60)→(103,57) mirrors the start room's (103,57)→(103,60).
            roomData[8].Exits = new List<MapRoom.Exit>
            {
                new MapRoom.Exit(new Vector2Int(103, 60), new Vector2Int(103, 57),
                    roomData.First(x => x.Bounds.position == new Vector2Int(90, 0))),
                new MapRoom.Exit(new Vector2Int(90, 73), new Vector2Int(87, 73),
                    roomData.First(x => x.Bounds.position == new Vector2Int(60, 60))),
                new MapRoom.Exit(new Vector2Int(104, 88), new Vector2Int(104, 90),
                    roomData.First(x => x.Bounds.position == new Vector2Int(90, 90))),
            };
            // The wide room at (30,90) spans x 30..87, connecting down to (30,60) at x 51 and
            // right to (90,90) at y 103.
            roomData[9].Exits = new List<MapRoom.Exit>
            {
                new MapRoom.Exit(new Vector2Int(51, 90), new Vector2Int(51, 87),
                    roomData.First(x => x.Bounds.position == new Vector2Int(30, 60))),
                new MapRoom.Exit(new Vector2Int(87, 103), new Vector2Int(90, 103),
                    roomData.First(x => x.Bounds.position == new Vector2Int(90, 90))),
            };
            // The corner room at (90,90) closes the loop back to (90,60), which in turn leads down
            // to the start room.
            roomData[10].Exits = new List<MapRoom.Exit>
            {
                new MapRoom.Exit(new Vector2Int(90, 103), new Vector2Int(87, 103),
                    roomData.First(x => x.Bounds.position == new Vector2Int(30, 90))),
                new MapRoom.Exit(new Vector2Int(104, 90), new Vector2Int(104, 88),
                    roomData.First(x => x.Bounds.position == new Vector2Int(90, 60))),
            };

            // The 120×120 size covers every room, since the far edges reach 118, and CurrentRoom
            // begins at the start room.
            var mapData = new MapData(new Vector2Int(120, 120), 4, 2, roomData)
            {
                CurrentRoom = startCell
            };
            // FromInstance with no AsSingle still gives every consumer this same MapData object,
            // so state changed through one consumer is seen by all. The container is stored in
            // DIContainerProvider only after every binding has been declared.
            Container.Bind<MapData>().FromInstance(mapData);
            //end data
            DIContainerProvider.ProjectContainer = Container;
        }
    }
}
