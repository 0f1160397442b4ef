/*
 * Achievement board window listing one pooled element per achievement output. Start spawns all
 * elements once, routes their merged clicks to a popup that shows the clicked output or hides on
 * null, then runs UpdateElements. UpdateElements runs again on every Open: it hides everything,
 * shows only unlocked or completed outputs, orders them, selects the first and shows its popup.
 * Apply forwards the confirm action to the Button on the selected object.
 */
using System.Collections.Generic;
using System.Linq;
using Achievements;
using Managers;
using Models;
using UI.Elements;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace UI.Windows
{
    public class CallboardWindow : Window
    {
        [SerializeField] private Transform elementsContainer;
        [SerializeField] private UIAchievementPopup uiAchievementPopup;
        
        private AchievementManager achievementManager;
        private UIAchievementElement.Pool elementsPool;
        /// <summary>
        /// Filled only in Start; UpdateElements reorders and toggles these elements but never adds
        /// or removes any.
        /// </summary>
        private List<UIAchievementElement> elements = new List<UIAchievementElement>();
        private PlayersManager playersManager;

        protected override FmodAudioData WindowCloseSound =>
            new FmodAudioData("UI/PauseWindow/PauseClose", transform, null, 0);

        protected override FmodAudioData WindowOpenSound =>
            new FmodAudioData("UI/PauseWindow/PauseOpen", transform, null, 0);
        
        [Zenject.Inject]
        private void Init(AchievementManager achievementManager, UIAchievementElement.Pool elementsPool,
            PlayersManager playersManager)
        {
            this.achievementManager = achievementManager;
            this.elementsPool = elementsPool;
            this.playersManager = playersManager;
        }

        public override void Start()
        {
            base.Start();

            // One element per output, e.g. two achievements with three and one outputs give four
            // elements.
            foreach (var achievement in achievementManager.Achievements)
            {
                foreach (var output in achievement.AchievementOutputs)
                {
                    var element = elementsPool.Spawn(elementsContainer, output.Id);
                    element.SetAchievement(achievement, output);
                    elements.Add(element);
                }
            }

            uiAchievementPopup.gameObject.SetActive(false);

            // A null output from any element hides the popup; AddTo(this) ends the subscription
            // when this component is destroyed.
            elements.Select(x => x.OnClick).Merge().Subscribe(output =>
            {
                if (output != null)
                {
                    uiAchievementPopup.gameObject.SetActive(true);
                    uiAchievementPopup.SetOutput(output, playersManager.Player);
                }
                else
                {
                    uiAchievementPopup.gameObject.SetActive(false);
                }
            }).AddTo(this);
            UpdateElements();
        }

        public override void Open()
        {
            UpdateElements();
            base.Open();
        }

        private void UpdateElements()
        {
            // Hiding everything first keeps outputs that are neither unlocked nor completed out of
            // view.
            elements.ForEach(x => x.gameObject.SetActive(false));
            var sortedList = new List<UIAchievementElement>();

            // Deferred LINQ query, evaluated again by each of the two filters below.
            var availableToShowAchievements = elements.Where(x => x.Achievement.IsUnlocked(x.Output.Id) || x.Achievement.IsCompleted(x.Output.Id));

            // Unlocked-but-unfinished outputs come first, then completed ones, each group newest
            // timestamp first, e.g. unlocked at 9 and 5 plus completed at 7 order as 9, 5, 7. Each
            // shown output's id is read from TimeStamps.
            sortedList.AddRange(availableToShowAchievements.Where(x => x.Achievement.IsUnlocked(x.Output.Id) && !x.Achievement.IsCompleted(x.Output.Id))
                .OrderByDescending(x => x.Achievement.SavablePermanentData.TimeStamps[x.Output.Id])
                .Concat(
                    availableToShowAchievements.Where(x => x.Achievement.IsCompleted(x.Output.Id))
                        .OrderByDescending(x =>
                            x.Achievement.SavablePermanentData.TimeStamps[x.Output.Id])));

            foreach (UIAchievementElement achievementElement in sortedList)
            {
                var achievement = achievementElement.Achievement;
                var output = achievementElement.Output;
                bool isComplete = achievement.IsCompleted(output.Id);
                if (isComplete || achievement.IsUnlocked(output.Id))
                {
                    // Matches the sibling order in the container to the sorted position, so the
                    // layout follows the sort.
                    achievementElement.transform.SetSiblingIndex(sortedList.IndexOf(achievementElement));
                    achievementElement.gameObject.SetActive(true);
                    // Progress counters are only shown for outputs that use values and are not
                    // per-run.
                    achievementElement.SetUseValues(!achievementElement.Output.IsForRun &&  output.UseValues);
                    achievementElement.SetComplete(isComplete);
                    if (!isComplete && output.UseValues)
                    {
                        int value = achievement.GetValueFor(output);
                        // Keeps the shown progress within range, e.g. 12 of max 10 shows 10 and a
                        // negative value shows 0.
                        value = Mathf.Clamp(value, 0, output.CurrentMaxValue);
                        achievementElement.SetValue(value);
                    }
                }
                else
                {
                    achievementElement.gameObject.SetActive(false);
                }
            }

            // With nothing shown, no selection is made and the popup keeps its current state.
            if (sortedList.Count > 0)
            {
                var first = sortedList.First();
                first.SelectionImage.Select();
                EventSystem.current.SetSelectedGameObject(first.gameObject);
                uiAchievementPopup.gameObject.SetActive(true);
                uiAchievementPopup.SetOutput(first.Output, playersManager.Player);
            }
        }

        public override void Apply()
        {
            // Apply does nothing unless the selected object has a Button; base.Apply then runs
            // before the click.
            if (EventSystem.current.currentSelectedGameObject == null)
                return;

            EventSystem.current.currentSelectedGameObject.TryGetComponent<Button>(out var button);
            if (button == null)
                return;
            base.Apply();
            button.onClick.Invoke();
        }
    }
}
