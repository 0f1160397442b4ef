/*
 * Builds and runs the talent tree screen: rows of up to three talent views, buyable line unlocks,
 * choosing talents into a saved preset, and upgrades. Views and buttons push settings into
 * OnSelectView, OnChoose and OnUpgradeSelected, whose handlers from Start refresh the views and
 * the description widget. Setup runs once from Start to create the lines, unlock those whose first
 * talent is owned and apply the saved preset. Close copies the chosen talents into the current
 * player. A line unlock plays a tween that hides the window and runs with time unpaused.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Managers;
using Models;
using Talents;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;
using DG.Tweening;
using UI.Upgrades;
using UI.Windows;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.Upgrades
{
    public class UpgradeTreeWindow : Window
    {
        /// <summary>
        /// OnChoose activates a talent, OnUpgradeSelected upgrades one, and OnSelectView carries
        /// the focused view, where null means clear.
        /// </summary>
        public Subject<TalentSettings> OnChoose = new();
        public Subject<TalentSettings> OnUpgradeSelected = new();
        public Subject<TalentSettings> OnSelectView = new();

        [SerializeField] private RectTransform rectTransform;
        [SerializeField] private Transform container;
        [SerializeField] private TalentLine line;
        [SerializeField] private TalentView view;
        [SerializeField] private UpgradeTreeDescriptionWidget descriptionWidget;
        /// <summary>
        /// Line n costs n times this: with 300, the first line costs 300 and the third 900.
        /// </summary>
        [SerializeField] private int costPerLine = 300;
        [SerializeField] private GameObject defaultHints;
        [SerializeField] private GameObject lineHints;

        private List<TalentLine> lines = new List<TalentLine>();
        private TalentManager talentManager;
        private PlayersManager playersManager;
        private AudioManagerFmod audioManager;
        /// <summary>
        /// Holds the last non-null selection, because the null sent by ShowLineHints is filtered
        /// out before it is set.
        /// </summary>
        public ReactiveProperty<TalentSettings> SelectedView = new();
        public Subject<bool> OnWindowHide = new();

        [Inject]
        private void Init(TalentManager talentManager, PlayersManager playersManager, AudioManagerFmod audioManager)
        {
            this.talentManager = talentManager;
            this.playersManager = playersManager;
            this.audioManager = audioManager;
        }

        public override void Start()
        {
            base.Start();

            OnSelectView.Where(x => x != null).Subscribe(x =>
            {
                descriptionWidget.Setup(x);
                SelectedView.Value = x;
                audioManager.Play(new FmodAudioData("UI/Main_menu/Button_switch",
                    transform));
            });

            OnChoose.Subscribe(settings =>
            {
                var talent = talentManager.GetTalent(settings.Name);
                // Only talents above level 0 can be chosen; choosing a level-0 one does nothing.
                if (talent.GetTalentData().Level > 0)
                {
                    ChooseTalent(talent);
                    UpdateView(settings);
                    // The preset is stored per player type as the names of each line's selected
                    // talent.
                    talentManager.SavePreset(playersManager.Player.GetType(), GetPreset());
                }
            }).AddTo(this);

            OnUpgradeSelected.Subscribe(settings =>
            {
                talentManager.Upgrade(settings);
                UpdateView(settings);
            }).AddTo(this);

            Setup();
        }

        private void ChooseTalent(ITalent talent)
        {
            // Each line that holds the talent marks it as that line's choice.
            foreach (var line in lines)
            {
                if (line.TryGetTalent(talent, out var view))
                {
                    line.Choose(view);
                }
            }
        }

        private string[] GetPreset()
        {
            List<string> preset = new List<string>();
            lines.ForEach(x =>
            {
                // Lines with no selection add nothing, so the preset never has more entries than
                // there are lines.
                if (x.SelectedTalent != null)
                    preset.Add(x.SelectedTalent.Settings.Name);
            });
            return preset.ToArray();
        }

        private void UpdateView(TalentSettings settings)
        {
            var talent = talentManager.GetTalent(settings.Name);
            foreach (var line in lines)
            {
                if (line.TryGetTalent(talent, out var view))
                {
                    // Refreshes the view with the new level so it matches the upgrade.
                    view.SetSettings(talent.GetTalentName(), settings, talent.GetTalentData().Level, OnSelectView);
                }
            }

            descriptionWidget.Setup(settings);
        }

        public override void Open()
        {
            base.Open();
            // The first view is selected one frame late, at end of frame, and the saved preset is
            // reapplied on each open.
            StartCoroutine(SelectFirstView());
            SetPreset();
        }

        public override void Close()
        {
            var player = playersManager.Player;
            // Clearing first, then setting, makes the player's live talents match exactly the
            // stored data for its type.
            player.PlayerTalentManager.Reset();
            player.PlayerTalentManager.SetTalents(talentManager.GetPlayerTalentDatas(player.GetType()));

            audioManager.Play(new FmodAudioData("UI/Action_menu/Window_close",
                transform));

            base.Close();
        }

        public void Setup()
        {
            // Must run before AllTalents is read.
            talentManager.ItitManager();

            int lineCount = 0;
            foreach (var talent in talentManager.AllTalents)
            {
                // A new line starts when none exists or the last holds 3: seven talents give lines
                // of 3, 3 and 1.
                if (lines.Count == 0 || lines.Last().LineCount >= 3)
                {
                    var newLine = Instantiate(line, container);
                    // The animation plays only if TalentManager accepts the unlock. When it
                    // completes, the line opens, the next line gets its lock button, and focus
                    // moves to the first talent in the opened line.
                    newLine.OnUnlock.Subscribe(x =>
                    {
                        if (talentManager.Unlock(x.TalentsSettings, x.Cost, x.Level))
                        {
                            audioManager.Play(new FmodAudioData("UI/Quests/SideQuestOpen",
                                transform));
                            BuildDealerLevelUp(x.Level).Play().OnComplete(() =>
                            {
                                x.Unlock();
                                var i = lines.IndexOf(x) + 1;
                                if (lines.Count > i)
                                {
                                    lines[i].SetLockButton();
                                }

                                EventSystem.current.SetSelectedGameObject(x.TalentContainer.GetChild(0).gameObject);
                            });
                        }
                    }).AddTo(this);
                    lines.Add(newLine);
                    lineCount++;
                    // lineCount is 1-based and sets both the line number and its cost;
                    // ShowLineHints is handed over as the line's hint toggle.
                    newLine.SetLineInfo(lineCount, lineCount * costPerLine, ShowLineHints);
                }

                var currentLine = lines.Last();
                var newView = Instantiate(view, currentLine.transform);
                newView.SetSettings(talent.Value.GetTalentName(), talent.Key, talent.Value.GetTalentData().Level,
                    OnSelectView);
                currentLine.SetView(newView);
            }

            OpenLines();

            SetPreset();

            SetOrnament();
        }

        private void OpenLines()
        {
            for (var i = 0; i < lines.Count; i++)
            {
                var next = i + 1;
                if (talentManager.HasTalent(lines[i].TalentsSettings.First().Name))
                {
                    lines[i].Unlock();
                    if (next < lines.Count)
                    {
                        lines[next].SetLockButton();
                    }
                }
            }
        }

        private void SetPreset()
        {
            var currentPreset = talentManager.TalentData.CharactersPresets[playersManager.Player.GetType()];
            foreach (var str in currentPreset)
            {
                ChooseTalent(talentManager.GetTalent(str));
            }
        }

        /// <summary>
        /// The window otherwise runs at time scale 0, so this sequence uses unscaled time. It turns
        /// input off and sets time scale 1, slides the window down by its own height for 0.5 s,
        /// raises OnUnlockLine, waits 3 s, slides back for 0.5 s, then turns input back on and
        /// pauses time again.
        /// </summary>
        private Tween BuildDealerLevelUp(int level)
        {
            var seq = DOTween.Sequence();
            seq.SetUpdate(true);
            var currentPosY = rectTransform.anchoredPosition.y;
            seq.InsertCallback(0,() =>
            {
                OnWindowHide.OnNext(false);
                Time.timeScale = 1f;
            });
            seq.AppendCallback(() =>
            {
                audioManager.Play(new FmodAudioData("UI/Quests/SideQuestFailed",
                    transform));
            });
            // Join starts the slide at the same moment as the sound callback before it.
            seq.Join(rectTransform.DOAnchorPosY(-rectTransform.rect.height, 0.5f).SetEase(Ease.InBack, 0.5f));
            seq.AppendCallback(() => talentManager.OnUnlockLine.OnNext(level));
            seq.AppendInterval(3f);
            seq.AppendCallback(() =>
            {
                audioManager.Play(new FmodAudioData("UI/Quests/MainQuestOpen",
                    transform));
            });
            seq.Join(rectTransform.DOAnchorPosY(currentPosY, 0.5f).SetEase(Ease.OutBack, 0.5f));
            seq.AppendCallback(() =>
            {
                OnWindowHide.OnNext(true);
                Time.timeScale = 0f;
            });
            return seq;
        }

        private void SetOrnament()
        {
            // Every line is marked middle, then the ends are overwritten; with a single line, Last
            // overwrites First.
            lines.ForEach(x => { x.SetOrnament(TalentLineOrnament.Side.Midle); });
            lines.First().SetOrnament(TalentLineOrnament.Side.First);
            lines.Last().SetOrnament(TalentLineOrnament.Side.Last);
        }

        private IEnumerator SelectFirstView()
        {
            yield return new WaitForEndOfFrame();
            // Focuses the first child of the first line's talent container.
            var firstLine = lines.First().TalentContainer.GetChild(0);
            EventSystem.current.SetSelectedGameObject(firstLine.gameObject);
        }

        public void Activate()
        {
            OnChoose.OnNext(SelectedView.Value);
            audioManager.Play(new FmodAudioData("UI/Main_menu/Button_click",
                transform));
        }

        public void Upgrade()
        {
            OnUpgradeSelected.OnNext(SelectedView.Value);
            audioManager.Play(new FmodAudioData("UI/Main_menu/Button_click",
                transform));
        }

        private void ShowLineHints(bool status)
        {
            // Showing line hints swaps the hint sets and clears the selection with null.
            defaultHints.SetActive(!status);
            lineHints.SetActive(status);
            if (status)
                OnSelectView.OnNext(null);
        }

        public override void Apply()
        {
            // Acts only when the focused object has a Button. Lock buttons try to unlock their
            // line, then still fire onClick.
            var selected = EventSystem.current.currentSelectedGameObject;
            if (selected != null && selected.TryGetComponent(out Button button))
            {
                base.Apply();
                if (button.TryGetComponent<TalentLineLock>(out var line))
                {
                    line.Line.TryUnlock();
                }

                // Talent views are activated directly and return before onClick.
                if (button.TryGetComponent<TalentView>(out var talentView))
                {
                    Activate();
                    return;
                }
                button.onClick.Invoke();
            }
        }
    }
}
