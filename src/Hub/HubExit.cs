/*
 * A hub exit trigger. The highlighted object's enter and exit events set the nearby player and
 * toggle the hint. While a player is near, each later true value of their Action input calls Act.
 * Start also picks the exit leading to a room lower in Bounds.y. Act stops all music, then either
 * restarts into the next location by game stage or moves to that room.
 */
using System.Linq;
using Architecture;
using InsaneScatterbrain.MapGraph;
using Managers;
using UniRx;
using UnityEngine;
using Zenject;

namespace Hub
{
    public class HubExit : MonoBehaviour
    {
        [SerializeField] protected GameObject hint;
        [SerializeField] protected HighlightedObject highlightedObject;
        [SerializeField] bool isForNextLocation;
        
        /// <summary>
        /// Holds the player currently inside the trigger, or null when there is none; it decides
        /// which input stream is watched.
        /// </summary>
        protected ReactiveProperty<PlayerStateBehaviour> player = new ReactiveProperty<PlayerStateBehaviour>();
        
        protected MapData mapData;
        GameManager gameManager;
        LocationManager locationManager;
        AudioManagerFmod audioManager;
        SaveManager saveManager;
        bool isTriggered;

        protected MapRoom.Exit exit;
        
        [Inject]
        void Init(MapData mapData, GameManager gameManager, LocationManager locationManager, AudioManagerFmod audioManager, SaveManager saveManager)
        {
            this.mapData = mapData;
            this.gameManager = gameManager;
            this.locationManager = locationManager;
            this.audioManager = audioManager;
            this.saveManager = saveManager;
        }
        
        public virtual void Start()
        {
            highlightedObject.OnTriggered.Subscribe(player =>
            {
                this.player.Value = player;
                hint.SetActive(true);
            }).AddTo(this);

            highlightedObject.OnTriggerExit.Subscribe(player =>
            {
                this.player.Value = null;
                hint.SetActive(false);
            }).AddTo(this);
            
            
            // SelectManyLatest switches to the newest player's Action stream, and to an empty
            // stream once the player leaves, so presses from outside are ignored. Skip(1) drops
            // the first value delivered after each switch.
            player.SelectManyLatest(x => x == null ? Observable.Empty<PlayerStateBehaviour>() : x.PlayerInputManager.Action.Skip(1).Where(b => b).Select(_ => x))
                .Where(x => x != null).Subscribe(_ =>
                {
                    
                        Act();
                }).AddTo(this);

            // Picks the first exit whose room has a smaller Bounds.y than the current room. It is
            // null when there is none, which sends Act down the next-location branch.
            exit = mapData.CurrentRoom.Exits.FirstOrDefault(x =>
            {
                return x.ExitRoom.Bounds.y < mapData.CurrentRoom.Bounds.y;
            });
        }

        public void Act()
        {
            audioManager.StopAllMusic();
            if (isForNextLocation || exit == null)
            {
                // The stages map as follows: Forest2 to Swamp1, Swamp2 to Wasteland1, Wasteland2
                // to Castle1, and CastleBoss to Castle3 with a reversed map. Any other stage is
                // left unchanged and restarts into SwampGeneration.
                switch (gameManager.GameStage)
                {
                    case GameStage.Forest2:
                        gameManager.GameStage = GameStage.Swamp1;
                        locationManager.RestartTo("SwampGeneration");
                        break;
                    case GameStage.Swamp2:
                        gameManager.GameStage = GameStage.Wasteland1;
                        locationManager.RestartTo("WastelandGeneration");
                        break;
                    case GameStage.Wasteland2:
                        gameManager.GameStage = GameStage.Castle1;
                        locationManager.RestartTo("CastleGeneration");
                        break;
                    case GameStage.CastleBoss:
                        gameManager.GameStage = GameStage.Castle3;
                        saveManager.IsMapReversed = true;
                        locationManager.RestartTo("CastleGeneration");
                        break;
                    default:
                        locationManager.RestartTo("SwampGeneration");
                        break;
                }
                    
                
            }
            else
            {
                // StartPoint and CurrentRoom are both set before ChangeLevel is called with the
                // new room.
                gameManager.StartPoint.Value = exit;
                mapData.CurrentRoom = exit.ExitRoom;
                gameManager.ChangeLevel(exit.ExitRoom);
            }
        }
    }
}
