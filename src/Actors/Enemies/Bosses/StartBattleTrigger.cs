/*
 * Starts a boss fight when a player first enters this trigger. Start hides the boss health bar and
 * makes the boss untargetable. The first player contact resumes music, adds the boss to the camera
 * group and enables one set of behaviours. After delayAfterEntering seconds it shows the health
 * bar, points the boss at the player, makes the boss targetable and enables a second set. A
 * separate chain starts the boss dialogue after the same delay.
 */
#region

using System;
using Managers;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

#endregion

namespace Actors.Enemies.Bosses
{
    public class StartBattleTrigger : MonoBehaviour
    {
        [SerializeField] private Cinemachine.CinemachineTargetGroup targetGroup;

        [SerializeField] private EnemyStateBehaviour boss;
        [SerializeField] private GameObject bossHp;
        [SerializeField] private BossDialogueStarter dialogueStarter;

        [SerializeField] [Tooltip("Включаются вначале триггера")]
        private MonoBehaviour[] enabledMonoBehavioursOnStart;

        [SerializeField] [Tooltip("Включаются вконце триггера")]
        private MonoBehaviour[] enabledMonoBehavioursOnEnd;

        [SerializeField] private float delayAfterEntering = 1f;

        private AudioManagerFmod audioManager;

        [Inject]
        private void Init(AudioManagerFmod audioManager)
        {
            this.audioManager = audioManager;
        }

        private void Start()
        {
            if (bossHp != null)
            {
                bossHp.gameObject.SetActive(false);
            }

            boss.SetTargetableDamagable(false);
            // FirstOrDefault keeps only the first player collider and then completes, so the fight
            // starts once. It is dropped if this object is no longer active. The boss joins the
            // camera group with weight 2 and radius 0.
            gameObject.OnTriggerEnter2DAsObservable()
                .Where(x => x.GetComponent<PlayerStateBehaviour>() != null)
                .FirstOrDefault()
                .Where(_ => gameObject != null && gameObject.activeInHierarchy)
                .Do(_ => { audioManager.PauseMusic(false); }).Do(_ =>  targetGroup.AddMember(boss.transform,2f, 0f))
                .Do(_ =>  enabledMonoBehavioursOnStart.ForEach(x => x.enabled = true))
                .Delay(TimeSpan.FromSeconds(delayAfterEntering))
                .Subscribe(x =>
                {
                    if (bossHp != null)
                    {
                        bossHp.gameObject.SetActive(true);
                    }

                    // The target is the transform of the player's entering collider.
                    boss.Target.Value = x.transform;
                    boss.SetTargetableDamagable(true);
                    enabledMonoBehavioursOnEnd.ForEach(a => a.enabled = true);
                }).AddTo(this);


            // A second, independent subscription with the same filter, so the dialogue starts
            // after the same delay as the fight.
            gameObject.OnTriggerEnter2DAsObservable()
                .Where(x => x.GetComponent<PlayerStateBehaviour>() != null)
                .FirstOrDefault()
                .Where(_ => gameObject != null && gameObject.activeInHierarchy)
                .Delay(TimeSpan.FromSeconds(delayAfterEntering))
                .Subscribe(x =>
                {
                    dialogueStarter.StartDialoguePhrase();
                }).AddTo(this);
        }
    }
}
