/*
 * Fills a row of modifier buttons with randomly rolled modifiers, one button at a time, then lets
 * the player pick one. Every 90 ms a candidate (random state, effect and rarity) is written into
 * the button at settingIndex and settingCounter goes up. After five rolls and a 500 ms pause,
 * settingIndex moves to the next button. Clicks count only once every button holds an effect, and
 * the choice lands in SelectedModifier, which drives the highlight and the Next button. The
 * refresh button clears all three pieces of state and restarts the rolling; the info panel's OK
 * button advances UIManager.SelectedPanelIndex and hides this panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Architecture;
using DG.Tweening;
using Effects.Base;
using InsaneScatterbrain;
using Managers;
using Modifiers;
using Models;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.UI;
using Zenject;
using static ModifierFactory;

public class ChooseModifierManager : MonoBehaviour
{
    /// <summary>
    /// Holds one ModifierButton per child of "Choice Panel", in sibling order; settingIndex indexes
    /// into this array.
    /// </summary>
    private ModifierButton[] modifierButtons;
    /// <summary>
    /// Index of the button currently being rolled; it only moves forward after a full set of rolls
    /// and goes back to 0 on refresh.
    /// </summary>
    private ReactiveProperty<int> settingIndex = new ReactiveProperty<int>();
    /// <summary>
    /// Counts the rolls written into the current button; rolling pauses while it equals
    /// maxSettingCounter.
    /// </summary>
    private readonly ReactiveProperty<int> settingCounter = new ReactiveProperty<int>();
    /// <summary>
    /// Null means nothing is chosen, and the Next button stays non-interactable while it is null.
    /// </summary>
    public readonly ReactiveProperty<ModifierData> SelectedModifier = new ReactiveProperty<ModifierData>();
    
    private Text descriptionTextLeft;
    private Text descriptionTextRight;
    private Transform replacePanel;
    private Button nextButton;
    private AudioSource audioSource;
    private InfoPanel infoPanel;
    private Button refreshButton;

    private List<string> states;
    /// <summary>
    /// Effect ids the roller draws from; no roll is produced while this list or states is empty.
    /// </summary>
    private List<string> effects;
    
    /// <summary>
    /// Five rolls at 90 ms intervals give roughly 450 ms of rolling per button before the 500 ms
    /// pause that moves to the next one.
    /// </summary>
    private const int maxSettingCounter = 5;
    
    private GameManager gameManager;
    private ResourcesManager resourcesManager;
    private UIManager uiManager;
    private ModifierFactory modifierFactory;
    private EffectFactory effectFactory;
    
    [Inject]
    private void Init(GameManager gameManager, UIManager uiManager, ResourcesManager resourcesManager,
        ModifierFactory modifierFactory, EffectFactory effectFactory)
    {
        this.gameManager = gameManager;
        this.uiManager = uiManager;
        this.resourcesManager = resourcesManager;
        this.modifierFactory = modifierFactory;
        this.effectFactory = effectFactory;
    }
    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();

        modifierButtons = transform.Find("Choice Panel").GetChildren().Select(x => x.GetComponent<ModifierButton>()).ToArray();
        nextButton = transform.parent.parent.parent.parent.Find("[NAVIGATION]").Find("Next Button").GetComponent<Button>();
        infoPanel = transform.parent.parent.parent.parent.Find("Info Panel")?.GetComponent<InfoPanel>();
        
        // In Unity, the first activation runs a component's Awake, so toggling on and off sets up
        // the info panel while leaving it hidden.
        infoPanel?.gameObject.SetActive(true);
        infoPanel?.gameObject.SetActive(false);

        descriptionTextLeft = transform.Find("Description Panel").Find("Description Text Left").GetComponent<Text>();
        descriptionTextRight = transform.Find("Description Panel").Find("Description Text Right").GetComponent<Text>();
        replacePanel = transform.Find("Replace Panel");
        refreshButton = transform.Find("Title Panel").Find("Title Text").Find("Refresh Button").GetComponent<Button>();
        // Stays hidden until the third button starts rolling (see the settingIndex subscription in
        // Start).
        refreshButton.gameObject.SetActive(false);

        descriptionTextLeft.text = "";
        descriptionTextRight.text = "";

        // This list is empty, so playerStates is empty and the filter below keeps every state
        // name.
        List<Modifiers.Modifiers.Modifier> playerModifiers = new List<Modifiers.Modifiers.Modifier>();
        var playerEffects = playerModifiers.Select(x => x.EffectId);
        var playerStates = playerModifiers.Select(x => x.StateId);

        states = Enum.GetNames(typeof(ModifierStateKeyStorage))
            .Where(state =>
            {
                // Dash2 is compared under the name Dash, so both enum entries share one entry in
                // playerStates.
                var modState = state == ModifierStateKeyStorage.Dash2.ToString() ? ModifierStateKeyStorage.Dash.ToString() : state;
                return !playerStates.Contains(modState);
            })
            .ToList();
    }

    private void Start()
    {
        nextButton
            .OnClickAsObservable()
            .Where(_ => gameObject.activeSelf)
            .Subscribe(_ =>
            {
            })
            .AddTo(this);
        
        // The Where filters keep the shared buttons, found higher in the hierarchy, from acting on
        // this panel while it is inactive.
        infoPanel.CancelButton
            .OnClickAsObservable()
            .Where(_ => gameObject.activeSelf)
            .Subscribe(_ =>
            {
                infoPanel.Hide(false, audioSource);
            })
            .AddTo(this);
        
        infoPanel.OkButton
            .OnClickAsObservable()
            .Where(_ => gameObject.activeSelf)
            .Subscribe(a =>
            {
                infoPanel.Hide(true, audioSource);
                
                uiManager.SelectedPanelIndex.Value++;
                gameObject.SetActive(false);
            })
            .AddTo(this);

        SelectedModifier
            .Subscribe(x =>
            {
                nextButton.interactable = x != null;
            })
            .AddTo(this);

        // Skip(1) drops the value that ReactiveProperty replays on subscribe. The selection is
        // keyed by EffectId + StateId; a button without data yields an empty string, which never
        // equals "none".
        SelectedModifier.Skip(1)
            .Select(x => x == null ? "none" : x.EffectId + x.StateId)
            .Subscribe(id =>
            {
                modifierButtons.ForEach(x =>
                {
                    x.transform.Find("Selected Image")?.gameObject.SetActive(x.ModifierData?.EffectId + x.ModifierData?.StateId == id);
                });
            })
            .AddTo(this);

        SelectedModifier.Skip(1)
            .Where(x => x != null)
            .Subscribe(x =>
            {
            })
            .AddTo(this);

        // Each click is accepted only when no button has a null EffectId, so picking is blocked
        // until every button has been rolled at least once.
        Observable.Merge(modifierButtons.Select(x => x.OnClick))
            .Where(_ => !modifierButtons.Select(x => x.ModifierData?.EffectId == null).Contains(true))
            .Subscribe(x =>
            {
                SelectedModifier.Value = x.Item1;
            })
            .AddTo(this);

        // The refresh handler uses this subject to start a new rolling cycle.
        var refreshSubject = new Subject<long>();

        refreshButton.OnClickAsObservable()
            .Subscribe(_ =>
            {
                // Passing null with index -1 clears each button before the counters restart at 0.
                modifierButtons.ForEach(x => x.SetModifier(null, -1));
                settingCounter.Value = 0;
                settingIndex.Value = 0;
                SelectedModifier.Value = null;
                descriptionTextRight.text = "";
                descriptionTextLeft.text = "";
                replacePanel.gameObject.SetActive(false);
                refreshButton.gameObject.SetActive(false);

                // The emitted value is never read; the emission alone restarts the rolling.
                refreshSubject.OnNext(800);
            })
            .AddTo(this);

        // Rolling starts 800 ms after Start, and again 200 ms after each refresh. SelectManyLatest
        // switches to a fresh 90 ms repeating ticker and drops the previous one, so a refresh
        // never leaves two tickers running.
        Observable.Merge(Observable.Timer(TimeSpan.FromMilliseconds(800)), refreshSubject.Delay(TimeSpan.FromMilliseconds(200)))
            .SelectManyLatest(_ =>
            {
                return Observable
                    .Timer(TimeSpan.FromMilliseconds(90))
                    .RepeatSafe();
            })
            .Where(_ => settingCounter.Value < maxSettingCounter)
            .Where(_ => !effects.IsEmpty() && !states.IsEmpty()) 
            .Select(_ =>
            {
                var state = states[UnityEngine.Random.Range(0, states.Count)];
                
                var modifierEffects = effects
                    .Where(x =>
                    {
                        ModifierStateKeyStorage.TryParse(state, out ModifierStateKeyStorage modState);
                        var effectData = new Effect.Data(x, 1, 1, 1, 1);

                        return true;
                    })
                    .ToArray();
                
                var randomEffectIndex = UnityEngine.Random.Range(0, modifierEffects.Length);
                
                // Keys of what the buttons already hold, including the previous roll on the
                // current button.
                var playerEffects = modifierButtons
                    .Where(x => x.ModifierData != null)
                    .Select(x => x.ModifierData.EffectId + x.ModifierData.StateId);
                
                // A duplicate pick is redrawn until the index differs. Example: with 3 effects and
                // index 1 duplicated, the loop ends on 0 or 2, which can still be a duplicate. The
                // Length > 1 guard keeps the loop from running forever on a single effect.
                if (modifierEffects.Length > 1 && playerEffects.Contains(modifierEffects[randomEffectIndex] + state))
                {
                    var tempEffectIndex = randomEffectIndex;
                    
                    while (tempEffectIndex == randomEffectIndex)
                        tempEffectIndex =
                            UnityEngine.Random.Range(0, modifierEffects.Length);
                
                    randomEffectIndex = tempEffectIndex;
                }
                
                var randomEffect = modifierEffects[randomEffectIndex];
                
                var lvl = 1;
                
                // Range(1, 101) yields 1–100: 1–80 gives Common (80%), 81–95 Rare (15%), 96–100
                // Epic (5%).
                var rarity = UnityEngine.Random.Range(1, 101) switch
                {
                    var number when number <= 80 => Rarity.Common,
                    var number when number <= 95 => Rarity.Rare,
                    _ => Rarity.Epic
                };
                
                return new ModifierData(randomEffect, state, lvl, (int)rarity, Utils.General.WorldTime());
            })
            .Subscribe(x =>
            {
                audioSource.PlayOneShot(resourcesManager.UIAudio["Choose Panel"]);
                // Each tick overwrites the same button, so the fifth roll is the one that stays.
                modifierButtons[settingIndex.Value].SetModifier(x);
                settingCounter.Value++;
            })
            .AddTo(this);

        // When the counter hits five it waits 500 ms, then moves to the next button and zeroes the
        // counter. On the last button the counter stays at five, so rolling stops there.
        settingCounter
            .Where(x => x == maxSettingCounter)
            .Delay(TimeSpan.FromMilliseconds(500))
            .Where(_ => settingIndex.Value < modifierButtons.Length - 1)
            .Subscribe(_ =>
            {
                settingIndex.Value++;
                settingCounter.Value = 0;
            })
            .AddTo(this);

        // Take(1) shows the refresh button only once: 1000 ms after the third button (index 2)
        // first starts rolling.
        settingIndex
            .Where(x => x == 2)
            .Delay(TimeSpan.FromMilliseconds(1000))
            .Take(1)
            .Subscribe(_ =>
            {
                refreshButton.gameObject.SetActive(true);
                audioSource.PlayOneShot(resourcesManager.UIAudio["Pop 2"]);
            })
            .AddTo(this);

        // Deactivates this panel whenever its grandparent is disabled.
        transform.parent.parent
            .OnDisableAsObservable()
            .SelectTo(false)
            .Subscribe(x => transform.gameObject.SetActive(x))
            .AddTo(this);
    }
}
