/*
 * Shows a health reward with its amount and keeps the Next button disabled until HealthCounter
 * drops to zero or below. Clicking Next while this panel is active advances
 * UIManager.SelectedPanelIndex and hides the panel.
 */
using Architecture;
using Managers;
using UniRx;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.UI;
using Zenject;

public class ExtraHealthManager : MonoBehaviour
{
    private ReactiveProperty<float> HealthCounter;
    private Button nextButton;
    private AudioSource audioSource;
    
    private AudioManagerFmod audioManager;
    private PlayerStateBehaviour player;
    
    private UIManager uiManager;
    private ResourcesManager resourcesManager;
    private Text amountText;

    /// <summary>
    /// Defaults to 20 and is read once in Awake to seed HealthCounter and the label; later changes
    /// reach neither.
    /// </summary>
    public ReactiveProperty<float> Health = new ReactiveProperty<float>(20);

    private readonly ReactiveProperty<int> currentScorePoints = new ReactiveProperty<int>();

    [Inject]
    private void Init(UIManager uiManager, AudioManagerFmod audioManager, ResourcesManager resourcesManager)
    {
        this.uiManager = uiManager;
        this.audioManager = audioManager;
        this.resourcesManager = resourcesManager;
    }

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        
        HealthCounter = new ReactiveProperty<float>(Health.Value);
        amountText = transform.Find("Amount Text").GetComponent<Text>();
        nextButton = transform.parent.parent.parent.parent.Find("[NAVIGATION]").Find("Next Button").GetComponent<Button>();
        nextButton.interactable = false;

        // The label is built once here, from Health and the localized "HP" text.
        amountText.text = $"{Health} {Lean.Localization.LeanLocalization.GetTranslationText("HP")}";
        
        // Raises the pitch by 0.2 above whatever value the AudioSource had in the inspector.
        audioSource.pitch += 0.2f;
    }

    private void Start()
    {
        nextButton
            .OnClickAsObservable()
            .Where(_ => gameObject.activeSelf)
            .Subscribe(_ =>
            {
                uiManager.SelectedPanelIndex.Value++;
                gameObject.SetActive(false);
            })
            .AddTo(this);
        
        // A ReactiveProperty replays its current value on subscribe, so a starting value of 0 or
        // less enables Next right away.
        HealthCounter
            .Where(x => x <= 0)
            .Subscribe(_ =>
            {
                nextButton.interactable = true;
            })
            .AddTo(this);
    }
}
