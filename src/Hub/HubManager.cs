/*
 * Prepares a hub scene. Injection can place the player at the start position, and enabling starts
 * a fade-out. Start resets the light grids, clears the reversed-map save flag, then sets player
 * position and active objects for two cases: a reversed map, and the forest base at Castle3. The
 * second case also sets darkness, rain and a looping thunder ambience, which is stopped and
 * released on disable or destroy.
 */
using Architecture;
using Custom;
using FMODUnity;
using FunkyCode;
using Managers;
using UnityEngine;
using Zenject;

namespace Hub
{
    public class HubManager : MonoBehaviour
    {
        [SerializeField] bool isSetPosition = true;
        [SerializeField] Vector3 playerStartPosition;
        [SerializeField] bool useReverse;
        [SerializeField] Vector3 playerReversedPosition;
        [SerializeField] GameObject disabledExit;
        [SerializeField] GameObject teleport;
        [SerializeField] GameObject[] disableGameObjects;
        [SerializeField] bool isForestBase;
        [SerializeField] Vector3 playerTeleportPosition;
        [SerializeField] GameObject[] enabledObjects;
        [SerializeField] GameObject[] disabledObjects;
        [SerializeField] bool isRainEnabled;
        [SerializeField] float rainMasterIntensity;
        [SerializeField] float rainIntensity;
        [SerializeField] float rainWindIntensity;
        [SerializeField] float rainFogIntensity;
        [SerializeField] float rainLightningIntensity;
        [SerializeField] float darkness;

        /// <summary>
        /// This is always the start position, even when Start moves the player to the reversed or
        /// teleport position.
        /// </summary>
        public Vector3 PlayerPosition => playerStartPosition;

        TransitionsFade transitionsFade;
        GameManager gameManager;
        PlayersManager playersManager;
        LocationManager locationManager;
        SaveManager saveManager;
        [Inject(Optional = true)]
        WeatherManager weatherManager;

        [Inject(Optional = true)]
        RainController rainController;
        
        [Inject(Optional = true)]
        AudioManagerFmod audioManagerFmod;
        
        FMOD.Studio.EventInstance eventInstance;
        
        [Inject]
        void Init(PlayersManager playersManager, TransitionsFade transitionsFade, GameManager gameManager, LocationManager locationManager, SaveManager saveManager)
        {
            this.transitionsFade = transitionsFade;
            this.gameManager = gameManager;
            this.playersManager = playersManager;
            this.locationManager = locationManager;
            this.saveManager = saveManager;
            
            // Runs at injection, before Start, so either Start branch below can still move the
            // player elsewhere.
            if (!isSetPosition)
                return;

            playersManager.Player.transform.position = playerStartPosition;
            playersManager.Player.isGroundedIndex.Value += 10;
        }

        void OnEnable()
        {
            transitionsFade.FadeOut();
        }
        
        void OnDestroy()
        {
            // OnDestroy and OnDisable both stop with fade-out and release, so the loop ends on
            // whichever comes first.
            eventInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            eventInstance.release();
        }
        
        void OnDisable()
        {
            eventInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            eventInstance.release();
        }

        void Start()
        {
            DayLightCollider2D.Grid.Reset();
            LightCollider2D.Grid.Reset();
            LightSprite2D.Grid.Reset();
            Light2D.Grid.Reset();

            // Cleared on every hub start; HubExit sets it again for the CastleBoss exit before
            // restarting.
            saveManager.IsMapReversed = false;
            // Missing game data counts as not reversed, so the teleport is hidden and the player
            // stays where Init placed it.
            if (useReverse && gameManager.GameData?.Value?.ResettableGameData != null &&
                gameManager.GameData.Value.ResettableGameData.IsReverseMap)
            {
                if (teleport != null)
                    teleport.SetActive(true);
                playersManager.Player.transform.position = playerReversedPosition;
                disabledExit.gameObject.SetActive(false);
                disableGameObjects.ForEach(x => x.SetActive(false));
            }
            else
            {
                if (teleport != null)
                    teleport.SetActive(false);
            }
            
            // Checked after the reversal branch, so when both apply, the teleport position wins
            // over playerReversedPosition.
            if (isForestBase && locationManager.CurrentGenerationType == "ForestBase" && gameManager.GameStage == GameStage.Castle3)
            {
                playersManager.Player.transform.position = playerTeleportPosition;
                enabledObjects.ForEach(x => x.SetActive(true));
                disabledObjects.ForEach(x => x.SetActive(false));

                // Weather is applied only when both optional weather components were injected; the
                // thunder loop also needs the optional audio manager.
                if (weatherManager != null && rainController != null)
                {
                    weatherManager.SetDarkness(darkness);
                    rainController.gameObject.SetActive(isRainEnabled);
                    rainController.masterIntensity = rainMasterIntensity;
                    rainController.rainIntensity = rainIntensity;
                    rainController.windIntensity = rainWindIntensity;
                    rainController.fogIntensity = rainFogIntensity;
                    rainController.lightningIntensity = rainLightningIntensity;
                    
                    if (audioManagerFmod != null)
                        eventInstance = audioManagerFmod.Play(new Models.FmodAudioData("SFX/Ambience_Locations/Thunder_loop", null));
                }
            }
        }
    }
}
