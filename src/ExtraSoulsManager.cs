/*
 * Shows the current soul score and keeps the Next button disabled until the local score copy
 * reaches zero or below. Clicking Next while the panel is active advances
 * UIManager.SelectedPanelIndex and hides the panel.
 */
using Architecture;
using Managers;
using UniRx;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.UI;
using Zenject;

public class ExtraSoulsManager : MonoBehaviour
{
    private Button nextButton;
    private AudioSource audioSource;
    
    private AudioManagerFmod audioManager;
    private PlayersManager playersManager;
    
    private UIManager uiManager;
    private ResourcesManager resourcesManager;
    private Text amountText;
    
    /// <summary>
    /// A local copy of the score, separate from UIManager's, so changing it does not touch the
    /// global score.
    /// </summary>
    private readonly ReactiveProperty<int> currentScorePoints = new ReactiveProperty<int>();

    [Inject]
    private void Init(PlayersManager playersManager, UIManager uiManager, AudioManagerFmod audioManager, ResourcesManager resourcesManager)
    {
        this.playersManager = playersManager;
        this.uiManager = uiManager;
        this.audioManager = audioManager;
        this.resourcesManager = resourcesManager;
    }

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        amountText = transform.Find("Amount Text").GetComponent<Text>();
        nextButton = transform.parent.parent.parent.parent.Find("[NAVIGATION]").Find("Next Button")
            .GetComponent<Button>();
        nextButton.interactable = false;
        
        // Label and copy both take the score as it is in Awake; later changes in UIManager are not
        // reflected.
        amountText.text = $"{uiManager.CurrentScorePoints.Value} $ouls";
        currentScorePoints.Value = uiManager.CurrentScorePoints.Value;
        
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
        
        // The current value is replayed on subscribe, so a score of 0 at Awake enables Next as
        // soon as Start runs.
        currentScorePoints
            .Where(x => x <= 0)
            .Subscribe(_ =>
            {
                nextButton.interactable = true;
            })
            .AddTo(this);
    }
}
