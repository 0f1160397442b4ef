/*
 * Makes the bear lair an interactable that moves the game to the Forest2 stage. It stays
 * non-interactive until SetCanAction(true) enables its action and highlight components. Acting on
 * it stops all music and restarts to the ForestBase location.
 */
using Architecture;
using InsaneScatterbrain;
using Managers;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace Custom
{
    [RequireComponent(typeof(HighlightedObject))]
    public class BearLair : MonoBehaviour, IActionable
    {
        [InjectOptional] private LocationManager locationManager;
        [SerializeField] private ActionedObject actionedObject;
        [SerializeField] private HighlightedObject highlightedObject;

        private GameManager gameManager;
        private AudioManagerFmod audioManager;

        [Inject]
        private void Init(LocationManager locationManager, GameManager gameManager, AudioManagerFmod audioManager)
        {
            this.locationManager = locationManager;
            this.gameManager = gameManager;
            this.audioManager = audioManager;
        }

        private void Awake()
        {
            // The components found on the object replace whatever the inspector fields held.
            actionedObject = GetComponent<ActionedObject>();
            highlightedObject = GetComponent<HighlightedObject>();

            SetCanAction(false);
        }

        void Start()
        {
            // Clears the 2D lighting grids of the FunkyCode light types when the lair starts.
            FunkyCode.DayLightCollider2D.Grid.Reset();
            FunkyCode.LightCollider2D.Grid.Reset();
            FunkyCode.LightSprite2D.Grid.Reset();
            FunkyCode.Light2D.Grid.Reset();
        }

        public void SetCanAction(bool canAction)
        {
            actionedObject.enabled = canAction;
            highlightedObject.enabled = canAction;
        }

        public void Act(GameObject actor)
        {
            gameManager.GameStage = GameStage.Forest2;
            audioManager.StopAllMusic(false);
            locationManager.RestartTo("ForestBase", false);
        }
    }
}
