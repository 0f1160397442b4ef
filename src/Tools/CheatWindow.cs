/*
 * Holds the state of an in-game debug panel as a Unity component: on/off flags, tuning numbers,
 * weather intensities, scroll offsets and a Mode value that picks the current page. Zenject fills
 * the service references through the private Init method, which also creates and enables a
 * keyboard action bound to P. The boss, weather-controller, camera and UI fields are not set by
 * Init, so they stay null until other code assigns them. The CompositeDisposable exists from
 * construction, ready to collect UniRx subscriptions that are disposed together.
 */
using InsaneScatterbrain.MapGraph;
using System;
using UnityEngine;
using BehaviorDesigner.Runtime;
using UnityEngine.InputSystem;
using Zenject;
using Object = UnityEngine.Object;
using InsaneScatterbrain.ScriptGraph;
using Architecture;
using Managers;
using Achievements;
using Factories;
using Storages;
using Quests;
using Blessings;
using Modifiers.Runes;
using Models;
using Sirenix.Utilities;
using Sirenix.OdinInspector;
using UniRx;

namespace Tools
{
    public class CheatWindow : MonoBehaviour
    {
        /// <summary>
        /// Serialized, so it is assigned in the Unity Inspector rather than through Zenject
        /// injection.
        /// </summary>
        [SerializeField] private MapGraphGraph mapGraphGraph;

        /// <summary>
        /// These flags take the C# default of false, so each feature they track starts switched
        /// off.
        /// </summary>
        private bool isGodMode;
        private bool isFunMode;
        private bool isTestSounds;
        private bool isDebugDamageData;
        private bool isPausePressed;
        private bool isOpen;

        /// <summary>
        /// Unlike the flags above, these start true, so cursor, UI and camera shake begin switched
        /// on.
        /// </summary>
        private bool isMouseVisible = true;
        private bool isUiEnabled = true;
        private bool isCameraShakeEnabled = true;
        /// <summary>
        /// Both drop powers start at 5.
        /// </summary>
        private float artifactDropsPower = 5;
        private float runeDropsPower = 5;
        /// <summary>
        /// Speed and difficulty start at 1, and a single player slot is the starting count.
        /// </summary>
        private float speedModifier = 1;
        private int playerSlotsCount = 1;
        private float difficultyModifier = 1;

        /// <summary>
        /// Snow starts enabled and rain disabled, since only the snow flag has an initializer.
        /// </summary>
        private bool isSnowEnabled = true;
        private bool isRainEnabled;

        /// <summary>
        /// Darkness and all snow and rain intensities default to 0.
        /// </summary>
        private float darkness;
        private float snowMasterIntensity;
        private float snowIntensity;
        private float snowWindIntensity;
        private float snowFogIntensity;
        private float snowLevel;

        private float rainMasterIntensity;
        private float rainIntensity;
        private float rainWindIntensity;
        private float rainFogIntensity;
        private float rainLightningIntenity;

        /// <summary>
        /// Kept as fields so the same speed and difficulty modifier objects can be referred to
        /// again after they are first assigned.
        /// </summary>
        private ModifiableValueData speedMod;
        private ModifiableValueData difficultyMod;

        /// <summary>
        /// Service references assigned only in Init; before injection runs they are null.
        /// </summary>
        private GameManager gameManager;
        private LocationManager locationManager;
        private PlayerStateBehaviour player;
        private TalentStorage talentStorage;
        private TalentFactory talentFactory;
        private BlessingStorage blessingStorage;
        private BlessingFactory blessingFactory;
        private DayCycleManager dayCycleManager;
        private WeatherManager weatherManager;
        private RainController rainController;
        private SnowController snowController;
        private PlayersManager playersManager;
        private AchievementManager achievementManager;
        private StatisticManager statisticManager;
        private AudioManagerFmod audioManager;
        private CameraManager cameraManager;
        private UIManager uiManager;
        private FPSDisplay fpsDisplay;
        private ScrObj.EffectsSettings effectsSettings;
        private EffectFactory effectFactory;
        private ResourcesManager resourcesManager;
        /// <summary>
        /// These two types are nested Factory classes of ArtifactItem and RuneView.
        /// </summary>
        private ArtifactItem.Factory artifactItemFactory;
        private RuneView.Factory runeFactory;
        private PerkFactory perkFactory;
        private Custom.MouseCursorManager mouseCursorManager;
        private QuestManager questManager;
        private QuestStorage questStorage;
        private QuestFactory questFactory;

        /// <summary>
        /// Defaults to Main, the first member of Mode with value 0, so the panel opens on that
        /// page.
        /// </summary>
        private Mode mode;

        /// <summary>
        /// None of these boss references is among Init's parameters, so they stay null until set
        /// elsewhere.
        /// </summary>
        private Bear bear;
        private Enemies.Bosses.SwampBoss.SmawpBossTail swampBoss;
        private GameObject bearUi;
        private SwampBoss.SwampBossInstaller swampBossInstaller;
        private BehaviorTree swampBossBehaviorTree;
        private GameObject swampBossUi;

        /// <summary>
        /// Three separate scroll offsets, each starting at (0, 0), so every list keeps its own
        /// scroll position.
        /// </summary>
        private Vector2 scrollPosition;
        private Vector2 pPerkScrollPosition;
        private Vector2 sPerkScrollPosition;

        /// <summary>
        /// Created in Init rather than here, so the field is null until injection has run.
        /// </summary>
        private InputAction pauseButton;
        private UnlockManager unlockManager;
        /// <summary>
        /// Built at field initialization, so it exists even if injection never runs.
        /// </summary>
        private CompositeDisposable disposable = new CompositeDisposable();

        /// <summary>
        /// Zenject calls this method during injection even though it is private, and the [Inject]
        /// attribute is what selects it. Its parameters cover only part of the reference fields:
        /// weather manager, rain and snow controllers, camera, UI, factories for artifacts and
        /// runes, quest storage's neighbours and the player are not among them.
        /// </summary>
        [Inject]
        private void Init(
            GameManager gameManager,
            LocationManager locationManager,
            TalentStorage talentStorage,
            DayCycleManager dayCycleManager,
            PlayersManager playersManager,
            AchievementManager achievementManager,
            StatisticManager statisticManager,
            TalentFactory talentFactory,
            AudioManagerFmod audioManager,
            FPSDisplay fpsDisplay,
            ScrObj.EffectsSettings effectsSettings,
            EffectFactory effectFactory,
            ResourcesManager resourcesManager,
            BlessingFactory blessingFactory,
            BlessingStorage blessingStorage,
            PerkFactory perkFactory,
            QuestStorage questStorage,
            Custom.MouseCursorManager mouseCursorManager,
            QuestManager questManager,
            UnlockManager unlockManager,
            QuestFactory questFactory)
        {
            this.gameManager = gameManager;
            this.locationManager = locationManager;
            this.talentStorage = talentStorage;
            this.dayCycleManager = dayCycleManager;
            this.playersManager = playersManager;
            this.achievementManager = achievementManager;
            this.statisticManager = statisticManager;
            this.talentFactory = talentFactory;
            this.audioManager = audioManager;
            this.fpsDisplay = fpsDisplay;
            this.effectsSettings = effectsSettings;
            this.effectFactory = effectFactory;
            this.resourcesManager = resourcesManager;
            this.blessingFactory = blessingFactory;
            this.blessingStorage = blessingStorage;
            this.questStorage = questStorage;
            this.perkFactory = perkFactory;
            this.mouseCursorManager = mouseCursorManager;
            this.questManager = questManager;
            this.unlockManager = unlockManager;
            this.questFactory = questFactory;

            // Input System actions start disabled, so without Enable this action would never
            // report a press of the P key.
            this.pauseButton = new InputAction(type: InputActionType.Button, binding: "<Keyboard>/p");
            pauseButton.Enable();
        }

        /// <summary>
        /// Members take the values 0 to 18 in declaration order, with Main as 0 and the default.
        /// </summary>
        private enum Mode
        {
            Main,
            Toggles,
            Player,
            Improvements,
            Achievements,
            Perks,
            Effects,
            Items,
            PassQuests,
            Teleport,
            Talents,
            DayCycle,
            Weather,
            Blessings,
            Runes,
            Statistic,
            Quests,
            QuestStatistic,
            QuestGroup
        }
    }
}
