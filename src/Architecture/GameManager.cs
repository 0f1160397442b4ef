/*
 * Owns the session's game state and is the single place that loads and saves it. On Awake it reads
 * the save file and picks the entry for the current save slot. StartGame then feeds the permanent
 * and per-run parts of that entry to each manager before publishing it through GameData.
 * ChangeLevel and SaveAsync gather a new snapshot from the same managers, publish it, and hand it
 * to SaveManager. AutoSaver shares that published snapshot. Other code reads progress, experience
 * and slots through the reactive properties.
 */
using InsaneScatterbrain;
using Zenject;
using UniRx;
using System;
using System.Linq;
using Architecture;
using Cinemachine;
using DG.Tweening;
using FMODUnity;
using InsaneScatterbrain.MapGraph;
using Lean.Localization;
using Managers;
using Models.Memento;
using Quests;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using LeanLocalization = Lean.Localization.LeanLocalization;
using Random = UnityEngine.Random;

namespace Architecture
{
    public class GameManager : MonoBehaviour
    {
        [SerializeField]
        [LeanTranslationName]
        private string itemLocalizationKey;

        [SerializeField]
        [LeanTranslationName]
        private string moneyLocalizationKey;

        [SerializeField]
        [LeanTranslationName]
        private string perkLocalizationKey;

        [SerializeField]
        [LeanTranslationName]
        private string expLocalizationKey;

        [SerializeField]
        [LeanTranslationName]
        private string runeLocalizationKey;

        [SerializeField]
        [LeanTranslationName]
        private string classLocalizationKey;

        [SerializeField]
        [LeanTranslationName]
        private string campPlaceLocalizationKey;

        [SerializeField]
        [LeanTranslationName]
        private string playerSlotLocalizationKey;
        
        [SerializeField]
        private StudioListener mainAudioListener;
        public StudioListener MainAudioListener => mainAudioListener;

        /// <summary>
        /// Adds a surcharge that depends on the current generation type. For example,
        /// "WastelandGeneration" adds 200, and any scene not listed adds 0.
        /// </summary>
        [HideInInspector]
        public int PriceAdditionalForScene
        {
            get
            {
                switch (CurrentScene)
                {
                    case "SwampGeneration":
                        return 100;
                    case "WastelandGeneration":
                        return 200;
                    case "CastleGeneration":
                        return 300;
                    default:
                        return 0;
                }
            }
        }

        [HideInInspector]
        public float Stage2EnemiesMultiplier = 1.15f;

        [HideInInspector]
        public int PriceAdditionalForStage = 50;

        public readonly ReactiveProperty<int> Difficulty = new ReactiveProperty<int>(1);
        public readonly ReactiveProperty<int> CurrentPlayerSlots = new ReactiveProperty<int>(0);
        public readonly ReactiveProperty<int> Progress = new ReactiveProperty<int>(0);
        public readonly ReactiveProperty<int> Exp = new ReactiveProperty<int>(0);
        public readonly ReactiveProperty<bool> IsAllRoomsVisited = new ReactiveProperty<bool>();
        public readonly ReactiveProperty<MapRoom.Exit> StartPoint = new ReactiveProperty<MapRoom.Exit>();
        public UniRx.ReactiveCollection<FoundedItemData> FoundedItems = new UniRx.ReactiveCollection<FoundedItemData>();

        /// <summary>
        /// This is a read-only view over gameData, created in InitializeGame. Only StartGame,
        /// ChangeLevel and SaveAsync replace its value. It stays null until one of them runs.
        /// </summary>
        public UniRx.ReadOnlyReactiveProperty<GameData> GameData;
        private ReactiveProperty<GameData> gameData = new ReactiveProperty<GameData>();
        
        /// <summary>
        /// Fires after the new snapshot is published and before the async save starts, so
        /// subscribers already see the updated GameData.
        /// </summary>
        public Subject<MapRoom> OnChangeLevel { get; } = new Subject<MapRoom>();
        public Subject<Unit> OnInited { get; } = new Subject<Unit>();

        public GameStage GameStage;

        public bool IsGodMode;
        
        private SaveManager saveManager;
        private PlayersManager playersManager;
        private TrainingDialogueController trainingDialogueController;
        private TalentManager talentManager;
        private Achievements.AchievementManager achievementManager;
        private StatisticManager statisticManager;
        private AudioManagerFmod audioManager;
        private LocationManager locationManager;
        private QuestManager questManager;
        private UnlockManager unlockManager;
        private CutsceneManager cutsceneManager;
        private StoryDialoguesController storyDialoguesController;
        
        private const float musicFadeTime = 3;

        public string CurrentScene => locationManager.CurrentGenerationType;
        public PlayerInput PlayerInput { get; private set; }
        
        public float LastChangeLevelTime { get; private set; }

        public string ClassLocalizationKey => classLocalizationKey;
        public string CampPlaceLocalizationKey => campPlaceLocalizationKey;
        public string RuneLocalizationKey => runeLocalizationKey;
        public string ItemLocalizationKey => itemLocalizationKey;
        public string MoneyLocalizationKey => moneyLocalizationKey;
        public string PerkLocalizationKey => perkLocalizationKey;
        /// <summary>
        /// These two are localized on every read, so they follow the current language. The other
        /// key properties return raw keys.
        /// </summary>
        public string ExpName => LocalizationManager.GetText(expLocalizationKey);
        public string PlayerSlotName => LocalizationManager.GetText(playerSlotLocalizationKey);

        /// <summary>
        /// Returns true for any location that is not a base location.
        /// </summary>
        public bool IsNeedToDeleteDataForLocation(string location)
        {
            return !locationManager.LocationIsBase(location);
        }
        
        /// <summary>
        /// True whenever the player is outside a base location. SaveAsync uses it to decide whether
        /// per-run data may be dropped.
        /// </summary>
        private bool IsSaveOnlyPermanent => !locationManager.IsBase;
        
        /// <summary>
        /// InitializeGame, called from Awake, reads saveManager, audioManager and locationManager.
        /// Injection must therefore happen before Awake.
        /// </summary>
        [Inject]
        private void Init(SaveManager saveManager, PlayersManager playersManager,
            TrainingDialogueController trainingDialogueController, TalentManager talentManager, 
            Achievements.AchievementManager achievementManager, StatisticManager statisticManager, PlayerInput playerInput, 
            AudioManagerFmod audioManager, LocationManager locationManager, QuestManager questManager, 
            UnlockManager unlockManager, CutsceneManager cutsceneManager, StoryDialoguesController storyDialoguesController)
        {
            this.saveManager = saveManager;
            this.playersManager = playersManager;
            this.trainingDialogueController = trainingDialogueController;
            this.talentManager = talentManager;
            this.achievementManager = achievementManager;
            this.statisticManager = statisticManager;
            this.audioManager = audioManager;
            this.locationManager = locationManager;
            this.questManager = questManager;
            this.unlockManager = unlockManager;
            this.cutsceneManager = cutsceneManager;
            this.storyDialoguesController = storyDialoguesController;
            PlayerInput = playerInput;
            
            // Hands this instance to the AutoSaver on the same object. Until this runs, AutoSaver
            // filters out every tick.
            saveManager.GetComponent<AutoSaver>().SetGameManager(this);
        }
        
        private void Awake()
        {
            InitializeGame();
        }

        private void InitializeGame()
        {
            // Preallocates room for 10000 tweens and 1000 sequences.
            DOTween.SetTweensCapacity(10000, 1000);

            GameData = new ReadOnlyReactiveProperty<GameData>(gameData);

            // Only the swamp scene raises difficulty, to 3. Every other scene keeps the default of
            // 1. StartGame does not overwrite this value.
            if (SceneManager.GetActiveScene().name == "SwampGeneration")
            {
                Difficulty.Value = 3;
            }
            
            var loadedData = saveManager.LoadData();
            // An unreadable save is treated as an empty SaveData, so the game starts without
            // restored state.
            var data = loadedData.isDataOk ? loadedData.saveData : new SaveData();
            
            // Fires before any saved data is applied, so subscribers here still see GameData as
            // null.
            OnInited.OnNext(Unit.Default);
            
            // Music is set up on every path through this method, including the early return.
            if (data == null)
            {
                audioManager.SetupMusicForLocation(locationManager.CurrentGenerationType, GameStage, musicFadeTime);
                return;
            }

            // Picks the first non-null entry whose slot matches the active save slot. If there is
            // no match, StartGame is skipped and GameData stays null.
            var savedGameData = data.GameData?
                .Where(x => x != null)
                .FirstOrDefault(x => x.SaveSlot == saveManager.SaveSlot);
            
            if (savedGameData != null)
            {
                StartGame(savedGameData);
            }
            
            audioManager.SetupMusicForLocation(locationManager.CurrentGenerationType, GameStage, musicFadeTime);
        }

        /// <summary>
        /// Needs data.PermanentGameData and its StoryData to be non-null. Only the per-run part may
        /// be missing.
        /// </summary>
        public void StartGame(GameData data)
        {
            // Per-run data is absent after a reset or a permanent-only save, so the run restarts
            // from Forest1 with zero progress and an unreversed map.
            if (data.ResettableGameData != null)
            {
                GameStage = (GameStage)data.ResettableGameData.GameStage;
                Progress.Value = data.ResettableGameData.Progress;
                IsAllRoomsVisited.Value = data.ResettableGameData.IsAllRoomsVisited;
                saveManager.IsMapReversed = data.ResettableGameData.IsReverseMap;
            }
            else
            {
                Progress.Value = 0;
                IsAllRoomsVisited.Value = false;
                GameStage = GameStage.Forest1;
                saveManager.IsMapReversed = false;
            }

            MyDebug.LogGreen("StartGame!");

            questManager.SetCurrentStage(GameStage);
            
            // Achievements and quests each take both parts. Per-run data is passed as null when it
            // is absent.
            achievementManager.Load(
                data.ResettableGameData?.AchievementData,
                data.PermanentGameData.AchievementData,
                data.PermanentGameData.IsAchievementsUpdated
            );
            trainingDialogueController.Load(data.PermanentGameData.DialogueStorage);
            talentManager.Load(data.PermanentGameData.TalentData);
            statisticManager.Load(data.PermanentGameData.StatisticData);
            unlockManager.Load(data.PermanentGameData.GameUnlockData);
            playersManager.Load(data.PermanentGameData.LastPlayerType);
            questManager.Load(data.PermanentGameData.QuestData, data.ResettableGameData?.QuestData);
            cutsceneManager.Load(data.PermanentGameData.StoryData.ShovedCutscenes);
            storyDialoguesController.Load(data.PermanentGameData.StoryData.StoryDialoguesData);

            // Published only after every manager has loaded, so GameData subscribers observe fully
            // restored managers.
            gameData.Value = data;

            CurrentPlayerSlots.Value = data.PermanentGameData.PlayersSlotsCount;
            Exp.Value = data.PermanentGameData.Exp;

            // With no found items, the collection is cleared and the experience and slot values
            // set above stay in place.
            if (data.PermanentGameData.FoundedItems.IsNullOrEmpty())
            {
                FoundedItems?.Clear();
                return;
            }
            
            // Otherwise each saved item is added to the collection.
            foreach (var foundedItemData in data.PermanentGameData.FoundedItems)
            {
                FoundedItems.Add(foundedItemData);
            }
        }

        /// <summary>
        /// Splits state into permanent data, kept across runs, and resettable data for the current
        /// run. The record is stamped with the save slot and Application.version.
        /// </summary>
        private GameData ConstructSavedData()
        {
            var player = playersManager.Player.SaveResettable();
            var storyData = new StoryData();
            storyData.ShovedCutscenes = cutsceneManager.Save();
            storyData.StoryDialoguesData = storyDialoguesController.Save();
            
            // The death flag is computed from the player's current health: health of 0 or less
            // counts as dead.
            var permanentData = new PermanentGameData(CurrentPlayerSlots.Value, playersManager.Player.GetType().Name,
                playersManager.Player.ColorManager.CurrentColorPalleteIndex, playersManager.Player.StatsManagerPlayer.Health.Value <= 0,
                achievementManager.IsAchievementUnlockedOrComplete.Value, Exp.Value,
                talentManager.Save(), statisticManager.Save(),
                unlockManager.Save(), achievementManager.SavePermanent(),
                trainingDialogueController.Save(), FoundedItems.ToList(), questManager.SavePermanent(),
                playersManager.PalletesData, playersManager.HubPlayersData, storyData);

            // CurrentScene is saved so the run can be tied to its generation type.
            var resettableData = new ResettableGameData(Difficulty.Value,
                (int)GameStage, Progress.Value, CurrentScene,
                IsAllRoomsVisited.Value, saveManager.IsMapReversed, player,
                achievementManager.SaveResetable(), questManager.SaveResetable(), 
                playersManager.Player.SaveResettableBaseData());
            
            return new GameData(saveManager.SaveSlot, resettableData, permanentData, Application.version);
        }

        public void ChangeLevel(MapRoom room)
        {
            // Records the level change time in Time.time seconds.
            LastChangeLevelTime = Time.time;
            
            // The snapshot is published before OnChangeLevel fires and before the Main save is
            // queued, so every reader sees the same data.
            var data = ConstructSavedData();
            gameData.Value = data;
            
            OnChangeLevel.OnNext(room);
            
            saveManager.SaveGameDataAsync(new SaveManager.SaveSettings(data, SaveManager.SaveType.Main));
        }

        void OnDestroy()
        {
            // Clears the sprite list on the shared animation singleton so it does not keep entries
            // from this scene after GameManager is destroyed.
            RandomSpriteAnimationManager.Instance.AnimatedSprites.Clear();
        }

        /// <summary>
        /// Always saves to the Main slot and publishes the snapshot. Afterwards it re-applies the
        /// current stage to quests.
        /// </summary>
        public void SaveAsync(bool onlyPermanentData = false)
        {
            var data = ConstructSavedData();
            
            // The non-short-circuit & gives the same result as && here. Per-run data is dropped
            // only when the caller asks for it and the player is outside a base location.
            if (IsSaveOnlyPermanent & onlyPermanentData)
            {
                data.DeleteResettableData(true);
            }
            
            gameData.Value = data;
            saveManager.SaveGameDataAsync(new SaveManager.SaveSettings(data, SaveManager.SaveType.Main));
            
            questManager.SetCurrentStage(GameStage);
        }

        /// <summary>
        /// Forwards the trigger stream to SaveManager and returns its boolean result stream
        /// unchanged.
        /// </summary>
        public IObservable<bool> DeleteCurrentSave(IObservable<Unit> source)
        {
            return saveManager.DeleteAllAsync(source);
        }
    }
}
