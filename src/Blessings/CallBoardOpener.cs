/*
 * Opens the callboard window and drives a "new achievements" marker from AchievementManager's
 * IsAchievementUnlockedOrComplete flag. The marker is hidden while the player is inside the
 * trigger and the highlight shows. On exit it is restored if the flag is still set. Using the
 * object clears the flag and opens the window. Every subscription is tied to this object's
 * lifetime with AddTo.
 */
using Achievements;
using Player;
using UI.Windows;
using UniRx;
using UnityEngine;
using Zenject;

namespace Blessings
{
    public class CallBoardOpener : MonoBehaviour, IActionable
    {
        [SerializeField] private GameObject newAchievementsIcon;

        private UsableObject usableObject;
        private Highlight highlight;
        private CallboardWindowPresenter demoDemoWindowPresenter;
        private AchievementManager achievementManager;

        [Inject]
        private void Init(CallboardWindowPresenter demoDemoWindowPresenter, AchievementManager achievementManager)
        {
            this.demoDemoWindowPresenter = demoDemoWindowPresenter;
            this.achievementManager = achievementManager;
        }

        private void Awake()
        {
            if(achievementManager.IsAchievementUnlockedOrComplete.Value)
                newAchievementsIcon.SetActive(true);
            
            achievementManager.IsAchievementUnlockedOrComplete.Subscribe(x => { newAchievementsIcon.SetActive(x); })
                .AddTo(this);

            usableObject = GetComponent<UsableObject>();
            highlight = GetComponent<Highlight>();

            usableObject.OnTriggered
                .Subscribe(_ =>
                {
                    newAchievementsIcon.SetActive(false);
                    highlight.ShowHighlight();
                })
                .AddTo(this);

            usableObject.OnTriggerExit
                .Subscribe(_ =>
                {
                    // The flag is re-checked on exit because entering hid the marker regardless of
                    // the flag's value.
                    if(achievementManager.IsAchievementUnlockedOrComplete.Value)
                        newAchievementsIcon.SetActive(true);
                    
                    highlight.HideHighlight();
                })
                .AddTo(this);

            usableObject.OnUse
                .Subscribe(x =>
                {
                    Act(x.gameObject);
                })
                .AddTo(this);
        }

        public void Act(GameObject actor)
        {
            // Setting the flag to false reaches the subscription above, which hides the marker. It
            // therefore stays hidden after the window opens.
            achievementManager.IsAchievementUnlockedOrComplete.Value = false;
            demoDemoWindowPresenter.Open();
        }
    }
}
