/*
 * Queues completed achievements, plus a built all-rooms-visited entry, and shows them one at a
 * time from a pool with a sound. Outside the hub, completions are queued only while this object is
 * active, but the display loop keeps running. In the hub, completions are always queued but shown
 * only while the object is active. Both loops share lastShowTime, which keeps each popup up for
 * showTime seconds.
 */
using System;
using System.Collections.Generic;
using Achievements;
using Architecture;
using Managers;
using Models;
using UI.Elements;
using UI.PopUp;
using UniRx;
using UnityEngine;
using Zenject;

namespace UI.PopUp
{
    public class UIAchievementsCompletion : MonoBehaviour
    {
        [SerializeField] private Transform container;
        [SerializeField] private bool isHub;
        
        [SerializeField] private float showTime = 2f;
        private UIAchievementPopup achievementElement;

        private Queue<AchievementOutput> achievementsForShow = new();

        private AudioManagerFmod audioManager;
        private PlayersManager playersManager;

        /// <summary>
        /// Zenject fills fields before calling inject methods, so this is already set when Init
        /// checks it.
        /// </summary>
        [Inject(Optional = true)] private RoomExpManager roomExpManager;
        
        private float lastShowTime;
        
        [Inject]
        private void Init(AchievementManager achievementManager, UIAchievementPopup.Pool achievementPool, AudioManagerFmod audioManager, PlayersManager playersManager, AchievementStorage storage)
        {
            this.audioManager = audioManager;
            this.playersManager = playersManager;
            // Starting at -showTime lets the first queued entry show as soon as any time has
            // passed.
            lastShowTime = -showTime;

            // Entries arrive 0.1 s after completion, and the Where checks run at that later
            // moment.
            achievementManager.OnAchievementCompleted.Delay(TimeSpan.FromSeconds(0.1f))
                .Where(_ => !isHub && gameObject.activeInHierarchy)
                .Subscribe(x => achievementsForShow.Enqueue(x))
                .AddTo(this);

            achievementManager.OnAchievementCompleted.Delay(TimeSpan.FromSeconds(0.1f))
                .Where(_ => isHub)
                .Subscribe(x => achievementsForShow.Enqueue(x))
                .AddTo(this);
            
            if (roomExpManager != null)
            {
                roomExpManager.OnAllRoomsVisited
                    .Where(_ => gameObject.activeInHierarchy)
                    .Subscribe(x =>
                    {
                        // The emitted value is passed to the output and also used as the
                        // reputation reward amount.
                        var output = new AchievementOutput("OpenAllLocations",
                            storage.AllRoomsVisitedIcon, true, x, true, new[]
                            {
                                new IAchievement.Reward
                                {
                                    RewardType = IAchievement.RewardType.Reputation,
                                    ReputationCount = x
                                }
                            });
                        achievementsForShow.Enqueue(output);
                    })
                    .AddTo(this);
            }

            // Each frame after showTime elapses, it despawns the current popup and shows the next
            // entry, if any, restarting the timer. With showTime 2 and a last show at t 1, entries
            // queued at 5 and 5.5 appear at about 5.1 and 7.1.
            Observable.EveryUpdate().Delay(TimeSpan.FromSeconds(0.1f)).Where(_ => !isHub).Where(_ => Time.time > lastShowTime + showTime).Subscribe(_ =>
            {
                if (achievementElement != null)
                {
                    achievementPool.Despawn(achievementElement);
                    achievementElement = null;
                }

                if (achievementsForShow.Count > 0)
                {
                    ShowAchievement(achievementsForShow.Dequeue(), achievementPool);
                    lastShowTime = Time.time;
                }
            }).AddTo(this);
            
            // Hub loop, paused while this object is inactive, so queued entries wait.
            Observable.EveryUpdate().Delay(TimeSpan.FromSeconds(0.1f)).Where(_ => isHub && gameObject.activeInHierarchy).Where(_ => Time.time > lastShowTime + showTime).Subscribe(_ =>
            {
                if (achievementElement != null)
                {
                    achievementPool.Despawn(achievementElement);
                    achievementElement = null;
                }
                
                if (achievementsForShow.Count > 0)
                {
                    ShowAchievement(achievementsForShow.Dequeue(), achievementPool);
                    lastShowTime = Time.time;
                }
            }).AddTo(this);
        }

        private void ShowAchievement(AchievementOutput output, UIAchievementPopup.Pool pool)
        {
            // Spawns under container and plays the unlock sound at this object's transform.
            achievementElement = pool.Spawn(container);
            achievementElement.SetOutput(output, playersManager.Player);
            audioManager.Play(new FmodAudioData("UI/Quests/AchievementUnlock", transform));
        }
    }
}
