/*
 * Tracks which kind of location is loaded and moves the player between map rooms. The game
 * manager's level-change stream feeds OnLocationChange, which handles three cases. A room already
 * visited is restored by swapping root objects between loaded scenes and making that scene's
 * player active. A POB room during a generation stage restarts into an elite, boss or base scene.
 * Any other room loads a new scene through FadeChange. Every move happens behind a fade in, and
 * the subjects tell other code when a visited or new location has been entered.
 */
using System.Collections.Generic;
using System.Linq;
using Architecture;
using DG.Tweening;
using InsaneScatterbrain.MapGraph;
using Models.Memento;
using UniRx;
using UnityEngine.SceneManagement;
using Zenject;

namespace Managers
{
    public class LocationManager : System.IDisposable
    {
        /// <summary>
        /// Exact string comparison against the active scene name; IsBase and LocationIsBase
        /// likewise give false for any other name, including null.
        /// </summary>
        public bool IsBeach => CurrentGenerationType == "BeachLocation";
        public bool IsBase => LocationIsBase(CurrentGenerationType);
        public bool LocationIsBase(string location) => location == "ForestBase" || location == "SwampBase" || location == "WastelandBase";

        /// <summary>
        /// True only for the four generated stage names; elite, boss, base, beach and menu scenes
        /// all give false.
        /// </summary>
        public bool IsGeneration => CurrentGenerationType switch
        {
            "ForestGeneration" => true,
            "SwampGeneration" => true,
            "WastelandGeneration" => true,
            "CastleGeneration" => true,
            _ => false,
        };

        public bool IsBoss => CurrentGenerationType switch
        {
            "ForestBossLocation" => true,
            "SwampBossLocation" => true,
            "WastelandBossLocation" => true,
            "CastleBossLocation" => true,
            _ => false,
        };

        /// <summary>
        /// Starts as the active scene name and is overwritten when a POB room sends the game to an
        /// elite, boss or base scene; FadeChange receives it as the scene to load for an ordinary
        /// new room.
        /// </summary>
        public string CurrentGenerationType { get; set; }

        /// <summary>
        /// On a revisit, OnVisitedExit fires with the outgoing player, then OnVisitedLoad and
        /// OnLocationChanged fire with the restored one; for a new scene, OnLocationChanged and
        /// then OnNewLoad fire once the scene becomes active.
        /// </summary>
        public Subject<PlayerStateBehaviour> OnVisitedLoad = new Subject<PlayerStateBehaviour>();
        public Subject<PlayerStateBehaviour> OnVisitedExit = new Subject<PlayerStateBehaviour>();
        public Subject<PlayerStateBehaviour> OnNewLoad = new Subject<PlayerStateBehaviour>();
        public Subject<PlayerStateBehaviour> OnLocationChanged = new Subject<PlayerStateBehaviour>();
        
        public Subject<string> OnGenerationChanged = new Subject<string>();
        
        
        /// <summary>
        /// Rooms entered, each paired with its scene and kept in entry order; OnLocationChange
        /// searches this list to tell a revisit from a new room.
        /// </summary>
        private List<VisitedLocation> visitedLocations = new List<VisitedLocation>();
        private GameManager gameManager;
        private PlayersManager playersManager;
        private DayCycleManager dayCycleManager;
        private System.IDisposable disposable;
        private AudioManagerFmod audioManager;
        /// <summary>
        /// The entry whose scene is shown now; its root objects are switched off when the player
        /// leaves it.
        /// </summary>
        private VisitedLocation currentLocation;
        private DiContainer container;
        
        /// <summary>
        /// Kept by OnLocationChange so OnSceneChanged can record the room later, because the
        /// scene-change callback receives only scenes.
        /// </summary>
        private MapRoom lastRoom;

        /// <summary>
        /// Pairs a loaded scene with the map room it was built for, so returning to that room can
        /// reactivate the scene instead of loading it again.
        /// </summary>
        public struct VisitedLocation
        {
            public Scene Scene;
            public MapRoom Room;

            public VisitedLocation(Scene scene, MapRoom room)
            {
                Scene = scene;
                Room = room;
            }
        }

        private Custom.TransitionsFade transitionsFade;

        public LocationManager(GameManager gameManager, DiContainer container, PlayersManager playersManager,
            DayCycleManager dayCycleManager, Custom.TransitionsFade transitionsFade, AudioManagerFmod audioManager)
        {
            this.gameManager = gameManager;
            this.container = container;

            this.playersManager = playersManager;
            this.dayCycleManager = dayCycleManager;

            this.transitionsFade = transitionsFade;
            this.audioManager = audioManager;
            //subscriptions
            disposable = gameManager.OnChangeLevel.Subscribe(OnLocationChange);
            
            // The starting type comes from whichever scene is active when this manager is
            // constructed.
            CurrentGenerationType = SceneManager.GetActiveScene().name;
            // Only the beach, main menu and start scenes fade out on their own here, and Take(1)
            // limits that to the first init signal.
            if (CurrentGenerationType == "BeachLocation" ||
                CurrentGenerationType == "MainMenu" ||
                CurrentGenerationType == "StartGame")
            {
                gameManager.OnInited.Take(1).Subscribe(_ => transitionsFade.FadeOut());
            }
        }

        /// <summary>
        /// Records the currently active scene with the room and makes it current; the room is not
        /// checked for duplicates, and the revisit lookup uses the earliest match.
        /// </summary>
        public void AddRoom(MapRoom room)
        {
            currentLocation = new VisitedLocation(SceneManager.GetActiveScene(), room);
            visitedLocations.Add(currentLocation);
        }

        public void Dispose()
        {
            disposable?.Dispose();
        }

        /// <summary>
        /// The day cycle runs for every target except the beach. After the fade in, an existing
        /// player is saved and then reset before the restart; with no player, the scene restarts
        /// without saving.
        /// </summary>
        public void RestartTo(string sceneName,bool saveOnlyPermanentData = false)
        {
            if (sceneName != "BeachLocation")
            {
                dayCycleManager.StartCycle();
            }
            else
            {
                dayCycleManager.StopCycle();
            }
            
            transitionsFade.FadeIn()
                .OnComplete(() =>
                {
                    if (playersManager.Player != null)
                    {
                        gameManager.SaveAsync(saveOnlyPermanentData);
                        playersManager.Player.ResetPlayerData();
                    }

                    SceneHelper.RestartTo(sceneName);
                });
        }
        
        /// <summary>
        /// Unlike RestartTo("BeachLocation"), this neither saves nor resets the player before
        /// restarting.
        /// </summary>
        public void RestartToHub()
        {
            UnityEngine.Debug.Log("RestartToHub");
            dayCycleManager.StopCycle();
            
            transitionsFade.FadeIn()
                .OnComplete(() =>
                {
                    SceneHelper.RestartTo("BeachLocation");
                });
        }

        private void OnLocationChange(MapRoom room)
        {
            lastRoom = room;
            var player = playersManager.Player;
            player.SetIdle();
            // Captured before any change so the same progress can be loaded onto the revisited
            // scene's own player instance.
            ResettablePlayerData playerDataResettable = player.SaveResettable();

            // A room counts as visited if any recorded entry holds it; such scenes are still
            // loaded, so no scene load happens in this branch.
            if (visitedLocations.Any(location => location.Room == room))
            {
                transitionsFade.FadeIn()
                    .OnComplete(() =>
                    {
                        player.ResetPlayerData();
                        player.SetActive(false);
                        OnVisitedExit.OnNext(player);
                        var visited = visitedLocations.First(location => location.Room == room);

                        // Only root objects are toggled and both scenes stay loaded, which keeps
                        // every visited room available for a later return.
                        currentLocation.Scene.GetRootGameObjects().ForEach(x => x.SetActive(false));
                        visited.Scene.GetRootGameObjects().ForEach(x => x.SetActive(true));

                        // Each location scene holds its own player; the first root object with a
                        // PlayerStateBehaviour is taken as that player, and First throws if the
                        // scene has none.
                        PlayerStateBehaviour oldPlayer = visited.Scene.GetRootGameObjects()
                            .First(gj => gj.GetComponent<PlayerStateBehaviour>() != null)
                            .GetComponent<PlayerStateBehaviour>();
                        currentLocation = visited;
                        //хак для того что бы менеджеры и другие объекты видели новый инстанс игрока.
                        playersManager.ChangeActivePlayer(oldPlayer);

                        // Unity creates new objects in the active scene, so objects spawned from
                        // now on go into the restored location.
                        SceneManager.SetActiveScene(currentLocation.Scene);
                        oldPlayer.Load(playerDataResettable);
                        OnVisitedLoad.OnNext(oldPlayer);
                        OnLocationChanged.OnNext(oldPlayer);
                        // TimerFrame(2) emits once after two frames, and only then is the player
                        // shown and the fade out started.
                        Observable.First(Observable.TimerFrame(2))
                            .Subscribe(_ =>
                            {
                                oldPlayer.SetActive(true);
                                transitionsFade.FadeOut();
                            });
                    });
                return;
            }

            // POB rooms pick the next scene from the current type and stage. For example,
            // ForestGeneration with stage Forest1 goes to ForestEliteLocation with stage
            // ForestElite, and any other stage goes to ForestBossLocation with stage ForestBoss.
            if (room.POB != null)
            {
                // Types not listed here, and rooms without POB, fall through to FadeChange below.
                switch (CurrentGenerationType)
                {
                    case "ForestGeneration":
                        if (gameManager.GameStage == GameStage.Forest1)
                        {
                            CurrentGenerationType = "ForestEliteLocation";
                            audioManager.StopAllMusic(false);
                            gameManager.GameStage = GameStage.ForestElite;
                            RestartTo("ForestEliteLocation",false);
                            return;
                        }

                        CurrentGenerationType = "ForestBossLocation";
                        audioManager.StopAllMusic(false);
                        gameManager.GameStage = GameStage.ForestBoss;
                        RestartTo("ForestBossLocation",false);
                        return;
                    case "SwampGeneration":
                        if (gameManager.GameStage == GameStage.Swamp1)
                        {
                            CurrentGenerationType = "SwampEliteLocation";
                            audioManager.StopAllMusic(false);
                            gameManager.GameStage = GameStage.SwampElite;
                            RestartTo("SwampEliteLocation",false);
                            return;
                        }

                        CurrentGenerationType = "SwampBossLocation";
                        audioManager.StopAllMusic(false);
                        gameManager.GameStage = GameStage.SwampBoss;
                        RestartTo("SwampBossLocation",false);
                        return;
                    case "WastelandGeneration":
                        if (gameManager.GameStage == GameStage.Wasteland1)
                        {
                            CurrentGenerationType = "WastelandEliteLocation";
                            audioManager.StopAllMusic(false);
                            gameManager.GameStage = GameStage.WastelandElite;
                            RestartTo("WastelandEliteLocation",false);
                            return;
                        }

                        CurrentGenerationType = "WastelandBossLocation";
                        audioManager.StopAllMusic(false);
                        gameManager.GameStage = GameStage.WastelandBoss;
                        RestartTo("WastelandBossLocation",false);
                        return;
                    case "CastleGeneration":
                        if (gameManager.GameStage == GameStage.Castle1)
                        {
                            CurrentGenerationType = "CastleEliteLocation";
                            audioManager.StopAllMusic(false);
                            gameManager.GameStage = GameStage.CastleElite;
                            RestartTo("CastleEliteLocation",false);
                            return;
                        }

                        // Castle has a third step: Castle1 leads to the elite scene, Castle2 to
                        // the boss, and any other stage to WastelandBase without changing
                        // GameStage.
                        if (gameManager.GameStage == GameStage.Castle2)
                        {
                            CurrentGenerationType = "CastleBossLocation";
                            audioManager.StopAllMusic(false);
                            gameManager.GameStage = GameStage.CastleBoss;
                            RestartTo("CastleBossLocation",false);
                            return;
                        }

                        CurrentGenerationType = "WastelandBase";
                        audioManager.StopAllMusic(false);
                        RestartTo("WastelandBase",false);
                        return;
                }
            }

            // An ordinary new room reloads the current generation type as a fresh scene.
            FadeChange(CurrentGenerationType);
        }

        /// <summary>
        /// After the fade in, the current scene's root objects are hidden but the scene stays
        /// loaded for later revisits. The main audio listener stays on while scenes swap, and
        /// OnSceneChanged turns it off again.
        /// </summary>
        public void FadeChange(string sceneName)
        {
            transitionsFade.FadeIn()
                .OnComplete(() =>
                {
                    playersManager.Player.ResetPlayerData();
                    playersManager.Player.SetActive(false);
                    currentLocation.Scene.GetRootGameObjects().ForEach(x => x.SetActive(false));
                    gameManager.MainAudioListener.enabled = true;
                    
                    // Each new scene entered this way raises difficulty by one, for example from 3
                    // to 4; revisits do not.
                    gameManager.Difficulty.Value += 1;
                    
                    // Subscribed right before the change and removed in its own first call, so it
                    // runs once for each FadeChange.
                    SceneManager.activeSceneChanged += OnSceneChanged;
                    SceneHelper.ChangeScene(sceneName);
                });
        }

        void OnSceneChanged(Scene first, Scene second)
        {
            // Must run from this callback: AddRoom reads the active scene, which is the new one
            // only after the change.
            AddRoom(lastRoom);
            gameManager.MainAudioListener.enabled = false;
            OnLocationChanged.OnNext(playersManager.Player);
            OnNewLoad.OnNext(playersManager.Player);
            
            SceneManager.activeSceneChanged -= OnSceneChanged;
        }
    }
}
