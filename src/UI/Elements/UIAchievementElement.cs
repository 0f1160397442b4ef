/*
 * SetAchievement stores the achievement and output and sets the icon. SetUseValues, SetComplete
 * and SetValue then toggle the progress text and mark and fill them in. A button click pushes the
 * element's current Output through OnClick. The nested Pool hides elements when they are created
 * and despawned, and reparents, renames and activates them on spawn.
 */
using System;
using Achievements;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace UI.Elements
{
    /// <summary>One output of an achievement in the callboard's list: its icon, whether it is complete, its progress;
    /// clicking it reports its output.</summary>
    public class UIAchievementElement : MonoBehaviour
    {
        [SerializeField] private Image icon;
        [SerializeField] private Button selectionImage;
        [SerializeField] private GameObject completeMark;
        [SerializeField] private TMP_Text valueText;

        private readonly Subject<AchievementOutput> onClick = new Subject<AchievementOutput>();

        public IAchievement Achievement { get; private set; }
        public AchievementOutput Output { get; private set; }
        public Button SelectionImage => selectionImage;
        public IObservable<AchievementOutput> OnClick => onClick;

        private void Awake()
        {
            // Output is read at click time, so a reused element reports its latest output, and it
            // reports null before SetAchievement has run.
            selectionImage.onClick.AddListener(() => onClick.OnNext(Output));
        }

        public void SetAchievement(IAchievement achievement, AchievementOutput output)
        {
            Achievement = achievement;
            Output = output;
            icon.sprite = output.Icon;
        }

        public void SetUseValues(bool useValues) => valueText.gameObject.SetActive(useValues);

        public void SetComplete(bool isComplete) => completeMark.SetActive(isComplete);

        /// <summary>
        /// Reads Output, so SetAchievement must come first; for example, value 3 with
        /// CurrentMaxValue 10 shows "3/10".
        /// </summary>
        public void SetValue(int value) => valueText.text = $"{value}/{Output.CurrentMaxValue}";

        /// <summary>Spawns an element under the given parent, named by the output's id.</summary>
        public class Pool : MemoryPool<Transform, string, UIAchievementElement>
        {
            protected override void OnCreated(UIAchievementElement item) => item.gameObject.SetActive(false);

            protected override void OnDespawned(UIAchievementElement item) => item.gameObject.SetActive(false);

            protected override void Reinitialize(Transform parent, string id, UIAchievementElement item)
            {
                // With worldPositionStays false, the element keeps its local layout relative to
                // the new parent.
                item.transform.SetParent(parent, false);
                item.gameObject.name = id;
                item.gameObject.SetActive(true);
            }
        }
    }
}
