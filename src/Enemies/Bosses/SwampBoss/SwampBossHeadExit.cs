/*
 * An exit that opens only after the swamp boss head dies. Start disables the TriggeredObject and
 * watches the head's health. Once health reaches zero or below, and after delayAfterDeath seconds,
 * it enables the headExit collider and the trigger. Act moves the game stage to Swamp2, stops all
 * music and restarts into the "SwampBase" location.
 */
using System;
using Architecture;
using Managers;
using Projectiles;
using UniRx;
using UnityEngine;
using Zenject;

namespace Enemies.Bosses.SwampBoss
{
    [RequireComponent(typeof(HighlightedObject), typeof(TriggeredObject))]
    public class SwampBossHeadExit : MonoBehaviour, IActionable
    {
        [SerializeField] private Collider2D headExit;
        [SerializeField] private SwampBossHead head;
        [SerializeField] private float delayAfterDeath;

        private LocationManager locationManager;
        private GameManager gameManager;
        private AudioManagerFmod audioManager;
        private TriggeredObject triggeredObject;
        
        [Inject]
        private void Init(LocationManager locationManager, GameManager gameManager, AudioManagerFmod audioManager)
        {
            this.locationManager = locationManager;
            this.gameManager = gameManager;
            this.audioManager = audioManager;
        }

        private void Start()
        {
            // RequireComponent guarantees this component exists on the same GameObject.
            triggeredObject = GetComponent<TriggeredObject>(); 
            
            triggeredObject.enabled = false;

            head.GetStats()
                .Health.ObservableValue
                .Where(x => x <= 0f)
                .Delay(TimeSpan.FromSeconds(delayAfterDeath))
                .Subscribe(_ =>
                {
                    headExit.enabled = true;
                    triggeredObject.enabled = true;
                })
                .AddTo(this);
        }

        public void Act(GameObject actor)
        {
            gameManager.GameStage = GameStage.Swamp2;
            audioManager.StopAllMusic(isAutoRelease:false);
            locationManager.RestartTo("SwampBase", false);
        }
    }
}
