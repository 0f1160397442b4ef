/*
 * Runs the in-game HUD for a Unity scene: Zenject supplies its dependencies, Awake finds child
 * objects by name and records panel positions, and Start wires the reactive subscriptions. Score,
 * experience, progress and artifact changes flow from the current player and GameManager into text
 * fields and the artifact panel, through subscriptions held in playerDisposable that SetupPlayer
 * rebuilds for each bound player. A player's death calls StartOverlap, which shows the death
 * window and pushes into diedStream. Three seconds later that stream resets difficulty and
 * progress and restarts at the beach location. Pause pages switch through SelectedPanelIndex, and
 * HideUi/ShowUi slide HUD panels away from and back to their recorded positions.
 */
using Architecture;
using Buffs;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using Equipment;
using FMODUnity;
using System;
using System.Collections.Generic;
using System.Linq;
using Managers;
using UniRx;
using UniRx.Triggers;
using UI.PopUp;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Zenject;
using Custom;
using Tween = DG.Tweening.Tween;

public class UIManager : MonoBehaviour
{
    [SerializeField]
    private GameObject artifactImagePrefab;
    [SerializeField]
    private TMPro.TMP_Text scoreText;
    
    [SerializeField]
    private TMPro.TMP_Text expText;
    [SerializeField]
    private TMPro.TMP_Text progressText;
    [SerializeField]
    private Selectable progressSelectable;
    [SerializeField]
    private Selectable primaryHandSelectable;

    /// <summary>
    /// When set, RefreshArtifacts collapses duplicate artifact ids into one image and writes the
    /// number of copies into that image's Count.
    /// </summary>
    [SerializeField]
    private bool isUseCountArtifacts;

    public ReactiveProperty<int> CurrentExperiencePoints = new ReactiveProperty<int>(0);
    /// <summary>
    /// Mirrors the bound player's score; SetupPlayer writes it together with scoreText.
    /// </summary>
    public ReactiveProperty<int> CurrentScorePoints = new ReactiveProperty<int>(0);
    /// <summary>
    /// Mirrors gameManager.Exp; SetupPlayer writes it together with expText.
    /// </summary>
    public ReactiveProperty<int> CurrentExpPoints = new ReactiveProperty<int>(0);
    /// <summary>
    /// Index of the pause page to show. The initial -1 is skipped in Start, so only later
    /// assignments switch pages. A value at or past the number of pages hides every overlap child
    /// and shows the save text instead.
    /// </summary>
    public ReactiveProperty<int> SelectedPanelIndex = new ReactiveProperty<int>(-1);
    
    [SerializeField]
    private ArtifactPanel artifactPanel;
    [SerializeField]
    private List<UIInteractionController> interactionControllers;
    [SerializeField]
    private DesctiptionPopUpOpenerStatistic playerStatistic;
    [SerializeField]
    private UIEquipment equipment;

    [SerializeField] 
    private Transform statisticPanel;
    [SerializeField]
    private Transform currencies;
    [SerializeField]
    private Transform killCombo;
    [SerializeField]
    private Transform miniMap;
    [FormerlySerializedAs("fullMap"), SerializeField]
    private Transform roomMap;

    // Revive
    [SerializeField] 
    private Image reviveImage;
    [SerializeField]
    private CanvasGroup reviveCanvasGroup;

    /// <summary>
    /// Built in Awake, so it is null until Awake has run; true while the overlap panel is enabled.
    /// </summary>
    public ReadOnlyReactiveProperty<bool> IsOverlapActive;

    /// <summary>
    /// StartOverlap pushes into this, and Start delays each event by three seconds before
    /// restarting the run.
    /// </summary>
    private Subject<Unit> diedStream = new Subject<Unit>();
    /// <summary>
    /// Holds every subscription tied to the current player. SetupPlayer disposes it and creates a
    /// new one, so switching players leaves no handlers on the old player.
    /// </summary>
    private CompositeDisposable playerDisposable = new CompositeDisposable();
    private bool isDead;

    public Button InteractionButton { get; private set; }
    public Button SkipButton { get; private set; }
    public CanvasGroup CanvasGroup { get; private set; }

    /// <summary>
    /// Called when InteractionButton is clicked; clicks are filtered out while it is null.
    /// </summary>
    private System.Action interactionButtonAction;
    private System.Action skipButtonAction;
    [SerializeField] 
    private GameObject diedWindow;
    [SerializeField]
    private GameObject saveText;
    
    private Image overlapPanel;
    private Image artifactActionImage;
    private Image artifactActionBackgroundImage;
    private AudioSource audioSource;

    private GameManager gameManager;
    private ResourcesManager resourcesManager;
    private PlayersManager playersManager;
    private LeftStick leftStick;
    private LocationManager locationManager;
    private AudioManagerFmod audioManager;

    private DiContainer container;
    /// <summary>
    /// Seconds before the HUD hides itself at the base; also the default tween length.
    /// </summary>
    private const float hideUiDelay = 0.6f;

    [SerializeField]
    private float animationDuration = hideUiDelay;
    /// <summary>
    /// Overshoot argument passed to SetEase together with the Back eases.
    /// </summary>
    [SerializeField] 
    private float animationOvershoot = 1.701f;
    /// <summary>
    /// Local-space distance a panel travels when hidden. Bottom panels move down, top panels move
    /// up, and the kill combo moves right. Example: equipment resting at y = -400 with 50 ends at y
    /// = -450.
    /// </summary>
    [SerializeField]
    private float animationFarness = 50;
    [SerializeField] 
    private Ease hideEase = Ease.InBack;
    [SerializeField] 
    private Ease showEase = Ease.OutBack;
    /// <summary>
    /// When true, HideUi and ShowUi move only the equipment and artifact panels and leave the top
    /// panels in place.
    /// </summary>
    [SerializeField] 
    private bool animateOnlyDownPart = true;
    
    /// <summary>
    /// Rest positions recorded in Awake. ShowUi tweens back to these, so they must be read before
    /// any hide tween has moved the panels.
    /// </summary>
    private Vector3 equipmentPosition;
    private Vector3 artifactPanelPosition;
    private Vector3 statisticPanelPosition;
    private Vector3 currenciesPosition;
    private Vector3 killComboPosition;
    private Vector3 roomMapPosition;
    private Vector3 miniMapPosition;



    /// <summary>
    /// One child of "[PANELS]" per pause page, indexed by SelectedPanelIndex.
    /// </summary>
    private Transform[] panels;

    public ArtifactPanel ArtifactPanel => artifactPanel;
    
    /// <summary>
    /// Stores the injected services. Awake and Start dereference playersManager, locationManager
    /// and the other fields, so injection must be complete before they run.
    /// </summary>
    [Inject]
    private void Init(
        PlayersManager playersManager, 
        GameManager gameManager,
        ResourcesManager resourcesManager,
        LeftStick leftStick,
        DiContainer container,
        LocationManager locationManager,
        AudioManagerFmod audioManager)
    {
        this.playersManager = playersManager;
        this.gameManager = gameManager;
        this.resourcesManager = resourcesManager;
        this.leftStick = leftStick;
        this.container = container;
        this.locationManager = locationManager;
        this.audioManager = audioManager;
    }
    
    private void Awake()
    {
        // Children are looked up by exact name; renaming one in the hierarchy makes these lines
        // throw.
        overlapPanel = transform.Find("Overlap Panel").GetComponent<Image>();
        artifactActionImage = transform.Find("Artifact Action Image").GetComponent<Image>();
        artifactActionBackgroundImage = artifactActionImage.transform.Find("Background").GetComponent<Image>();
        InteractionButton = transform.Find("Interaction Button").GetComponent<Button>();
        SkipButton = transform.Find("Skip Button").GetComponent<Button>();

        InteractionButton.gameObject.SetActive(false);
        
        // Turns the overlap panel's enable and disable events into a boolean property that starts
        // at false until the first event.
        IsOverlapActive = Observable.Merge(
            overlapPanel.OnEnableAsObservable().SelectTo(true),
            overlapPanel.OnDisableAsObservable().SelectTo(false)
        ).StartWith(false).ToReadOnlyReactiveProperty();

        audioSource = GetComponent<AudioSource>();

        
        //Инициализация панели с информацией (Окно паузы)
        Transform panelList = overlapPanel.transform.Find("[PANELS]");
        // Switches on the page container; individual pages are then toggled by the
        // SelectedPanelIndex subscription.
        panelList.gameObject.SetActive(true);
        panels = panelList.GetChildren().ToArray();
        
        //Окончание Инициализации панели с информацией


        //Экран смерти

        var diedSubscription = new SerialDisposable().AddTo(this);
        // The SerialDisposable keeps only one death subscription. Assigning a new player's
        // subscription disposes the previous one, so two death handlers never run at once.
        if (playersManager.Player != null)
        {
            diedSubscription.Disposable = playersManager.Player.OnDied.Subscribe(_ => StartOverlap());
        }

        // Only players in this UI's own scene get their death hooked to StartOverlap.
        playersManager.OnPlayerChanged
            .Where(player => player.gameObject.scene == gameObject.scene)
            .Subscribe(player => diedSubscription.Disposable = player.OnDied.Subscribe(_ => StartOverlap()))
            .AddTo(this);
        
        // Added at runtime; SetVisible drives its alpha.
        CanvasGroup = gameObject.AddComponent<CanvasGroup>();

        equipmentPosition = equipment.transform.localPosition;
        artifactPanelPosition = artifactPanel.transform.localPosition;
        statisticPanelPosition = statisticPanel.localPosition;
        currenciesPosition = currencies.localPosition;
        killComboPosition = killCombo.localPosition;

        // The room map and mini map may be unassigned; their positions are recorded only when
        // present, and the tweens check again.
        if (roomMap != null)
        {
            roomMapPosition = roomMap.localPosition;
        }
        
        if (miniMap != null)
        {
            miniMapPosition = miniMap.localPosition;
        }
    }

    private void Start()
    {
        overlapPanel.transform.Find("[NAVIGATION]").gameObject.SetActive(true);

        // Each change plays the page sound, hides every page, then shows page x. Example: with 3
        // pages, x = 1 shows the second page, while x = 3 falls through to the save screen.
        SelectedPanelIndex.Skip(1).Subscribe(x =>
        {
            audioSource.PlayOneShot(resourcesManager.UIAudio["Page 1"]);
            
            panels.ForEach(panel => panel.gameObject.SetActive(false));
            
            if (x < panels.Length)
            {
                panels[x].gameObject.SetActive(true);
                return;
            }
            
            // Past the last page, every overlap child, navigation included, is hidden and only the
            // save text shows.
            overlapPanel.transform.GetChildren().ForEach(child => child.gameObject.SetActive(false));
            saveText.gameObject.SetActive(true);
        }).AddTo(this);
        
        InteractionButton.OnClickAsObservable()
            .Where(_ => interactionButtonAction != null)
            .Subscribe(_ => interactionButtonAction()).AddTo(this);
        
        SkipButton.OnClickAsObservable()
            .Where(_ => skipButtonAction != null)
            .Subscribe(_ => skipButtonAction()).AddTo(this);
        
        // The three-second delay lets the death window stay on screen before the run is reset to
        // difficulty 1 and progress 0 and the location restarts at the beach.
        diedStream
            .Delay(TimeSpan.FromSeconds(3))
            .Subscribe(_ =>
            {
                gameManager.Difficulty.Value = 1;
                gameManager.Progress.Value = 0;
                
                audioManager.StopAllMusic(false);
                locationManager.RestartTo(nameof(BeachLocation), true);
            }).AddTo(this);

        if (playersManager.Player != null)
        {
            SetupPlayer(playersManager.Player);
        }

        // A single timer tick after hideUiDelay; the HUD hides only if the location is the base at
        // that moment.
        Observable.Timer(TimeSpan.FromSeconds(hideUiDelay))
            .First()
            .Where(x => locationManager.IsBase)
            .Subscribe(_ => HideUi())
            .AddTo(this);

        // Outside the beach generation type, the player is bound once above. At the beach, every
        // player change rebinds through SetupPlayer, with no scene filter.
        if (locationManager.CurrentGenerationType != nameof(BeachLocation))
        {
            return;
        }
        
        playersManager.OnPlayerChanged
            .Subscribe(_ => 
            { 
                SetupPlayer(playersManager.Player);
            })
            .AddTo(this);
    }

    /// <summary>
    /// Runs on every enable, after Awake on first activation. It rebuilds the artifact panel only
    /// when a player already exists.
    /// </summary>
    private void OnEnable()
    {
        //Выполняется, когда объект игрока уже существует
        if (playersManager.Player != null)
        {
            artifactPanel.InitPanel();
        }
    }

    /// <summary>
    /// Sets the revive sprite, then fades the canvas group in over 1 s and out over 1 s, 2 s in
    /// total. The sequence is returned so the caller can set its update type and play it.
    /// </summary>
    private Tween PlayerRevive(Sprite sprite)
    {
        var sequence = DOTween.Sequence();
        
        reviveImage.sprite = sprite;

        sequence.Append(reviveCanvasGroup.DOFade(1f, 1f));
        sequence.Append(reviveCanvasGroup.DOFade(0, 1f));
        
        return sequence;
    }

    /// <summary>
    /// Creates one artifact image per improvement. Improvements carrying a RandomChangeValueBuff or
    /// PositiveChangeValueBuff are skipped. Example with ids A, A, B: in count mode, two images are
    /// made, A with Count 2 and B with Count 1; otherwise three images are made.
    /// </summary>
    public void RefreshArtifacts()
    {
        if (playersManager.Player == null)
        {
            return;
        }

        var improvementsId = playersManager.Player.ArtifactManager.Improvements
            .Where(improvement => !improvement.Buffs.Any(b => b is RandomChangeValueBuff || b is PositiveChangeValueBuff))
            .Select(x => x.ResourceId);

        if (isUseCountArtifacts)
        {
            improvementsId = improvementsId.Distinct();
        }

        foreach (var resourceId in improvementsId)
        {
            var description = "";
            var improvement = playersManager.Player.ArtifactManager.Get(resourceId);

            foreach (var buff in improvement.Buffs)
            {
                // Concatenates every buff description, each followed by a space, so the text ends
                // with a trailing space.
                description += buff.Description + " ";
            }

            // Instantiated through the Zenject container so the new image also receives injection.
            var artifactImage = container.InstantiatePrefab(artifactImagePrefab).GetComponent<ArtifactImage>();
            artifactImage.name = improvement.ResourceId;
            artifactImage.Description = description;
            artifactImage.Image.sprite = resourcesManager.Artifacts[improvement.ResourceId].Sprite;

            var color = resourcesManager.Artifacts[improvement.ResourceId].Rarity.GetColor();
            
            // Uses the rarity colour but keeps the prefab's own alpha.
            color.a = artifactImage.Alpha;
            artifactImage.Image.color = color;
            artifactImage.Name = resourcesManager.Artifacts[improvement.ResourceId].Name;
            artifactImage.Image.SetNativeSize();
            
            if (isUseCountArtifacts)
            {
                artifactImage.Count.Value = playersManager.Player.ArtifactManager.Improvements.Count(x => x.ResourceId == improvement.ResourceId);
            }
        }
    }
    
    /// <summary>
    /// Old subscriptions are disposed first. ReactiveProperty subscriptions emit their current
    /// value at once, so the texts update immediately, each with an "x" prefix (score 12 shows
    /// "x12").
    /// </summary>
    public void SetupPlayer(PlayerStateBehaviour player)
    {
        //очищение подписок
        playerDisposable?.Dispose();
        playerDisposable = new CompositeDisposable();

        
        player.StatsManagerPlayer.Score.Subscribe(x =>
        {
            CurrentScorePoints.Value = x;
            this.scoreText.text = $"x{x}";
        })
            .AddTo(playerDisposable);
        
        
        gameManager.Exp.Subscribe(x =>
        {
            CurrentExpPoints.Value = x;
            this.expText.text = $"x{x}";
        })
            .AddTo(playerDisposable); 
        
        gameManager.Progress.Subscribe(x => this.progressText.text = $"x{x}")
            .AddTo(playerDisposable);
        
        
        
        // The panel is initialised before subscribing, so only later additions and removals arrive
        // through the add and remove streams.
        artifactPanel.InitPanel();

        player.ArtifactManager.Improvements.ObserveAdd().Select(x => x.Value)
            .Subscribe(artifactPanel.AddArtifact)
            .AddTo(playerDisposable);

        player.ArtifactManager.Improvements.ObserveRemove().Select(x => x.Value)
            .Subscribe(artifactPanel.RemoveArtifact)
            .AddTo(playerDisposable);

        player.OnRevive.Where(x => x != null)
            .Subscribe(x =>
            {
                // Null sprites are filtered out above; the revive fade advances on Unity's fixed
                // update.
                PlayerRevive(x).Play().SetUpdate(UpdateType.Fixed);
            })
            .AddTo(playerDisposable);
    }
    
    /// <summary>
    /// Останавливает все и активирует окно смерти
    /// </summary>
    public void StartOverlap()
    {
        isDead = true;
        diedWindow.SetActive(true);
        
        audioManager.StopAllMusic(true);
        // diedStream is a plain Subject, so this event only reaches the restart logic if Start has
        // already subscribed.
        diedStream.OnNext(Unit.Default);
        saveText.SetActive(true);
    }

    /// <summary>
    /// Replaces any earlier action; only one interaction action is held at a time.
    /// </summary>
    public void SetInteractionButtonAction(System.Action action)
    {
        interactionButtonAction = action;
        InteractionButton.gameObject.SetActive(true);
    }

    public void RemoveInteractionButtonAction()
    {
        interactionButtonAction = null;
        InteractionButton.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Same pattern as the interaction button: the last action set wins, and the button shows until
    /// it is removed.
    /// </summary>
    public void SetSkipButtonAction(System.Action action)
    {
        skipButtonAction = action;
        SkipButton.gameObject.SetActive(true);
    }

    public void RemoveSkipButtonAction()
    {
        skipButtonAction = null;
        SkipButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Changes alpha only; the CanvasGroup's interactable and raycast flags stay as they are.
    /// </summary>
    public void SetVisible(bool isVisible)
    {
        CanvasGroup.alpha = isVisible ? 1 : 0;
    }

    //вкл./выкл. Interaction (для cursor'a)
    public void SetInteraction(bool status)
    {
        if (status)
        {
            interactionControllers.ForEach(x => x.EnableInteraction());
        }
        else
        {
            interactionControllers.ForEach(x => x.DisableInteraction());
        }
    }

    /// <summary>
    /// Collects the artifact panel's openers first, then those of each interaction controller in
    /// list order.
    /// </summary>
    public List<PopUpOpener> GetPopUpOpeners()
    {
        var popUpOpeners = new List<PopUpOpener>();
        
        popUpOpeners.AddRange(ArtifactPanel.GetPopUpOpeners());

        popUpOpeners.AddRange(interactionControllers.SelectMany(x => x.PopUpOpeners).ToList());
        
        return popUpOpeners;
    }

    public List<EquipInfoUi> GetEquipInfoUis()
    {
        return interactionControllers.SelectMany(x => x.EquipInfoUis).ToList();
    }
    
    /// <summary>
    /// Toggles the statistic opener component, then redraws the equipment display.
    /// </summary>
    public void SetActiveStatistic(bool status)
    {
        playerStatistic.enabled = status;
        UpdateEquipment();
    }

    public void UpdateEquipment() => 
        equipment.UpdateEquipment();

    /// <summary>
    /// The equipment and artifact panels slide down together (Join). SetUpdate(true) makes the
    /// sequence ignore time scale, so it still plays while the game is paused.
    /// </summary>
    public void HideUi()
    {
        var sequence = DOTween.Sequence();
        
        sequence
            .Append(equipment.transform.DOLocalMoveY(equipmentPosition.y - animationFarness, animationDuration).SetEase(hideEase,
                animationOvershoot))
            .Join(artifactPanel.transform.DOLocalMoveY(artifactPanelPosition.y - animationFarness, animationDuration).SetEase(hideEase,
                animationOvershoot));
            
        sequence.SetUpdate(true);
        
        // Lets the equipment add its own hint tweens to the same sequence, so they share its
        // timing.
        equipment.HideButtonHints(sequence, animationDuration);

        if (animateOnlyDownPart)
        {
            return;
        }
            
        // Top panels slide up and the kill combo slides right; the maps join only when assigned.
        sequence
            .Join(statisticPanel.DOLocalMoveY(statisticPanelPosition.y + animationFarness, animationDuration).SetEase(hideEase, animationOvershoot))
            .Join(currencies.DOLocalMoveY(currenciesPosition.y + animationFarness, animationDuration).SetEase(hideEase,
                animationOvershoot))
            .Join(killCombo.DOLocalMoveX(killComboPosition.x + animationFarness, animationDuration).SetEase(hideEase,
                animationOvershoot));
        
        if (roomMap != null)
        {
            sequence.Join(roomMap.DOLocalMoveY(roomMapPosition.y + animationFarness, animationDuration).SetEase(hideEase,
                animationOvershoot));
        }
        
        if (miniMap != null)
        {
            sequence.Join(miniMap.DOLocalMoveY(miniMapPosition.y + animationFarness, animationDuration).SetEase(hideEase,
                animationOvershoot));
        }
    }

    /// <summary>
    /// Mirror of HideUi: each panel tweens back to the rest position recorded in Awake, ignoring
    /// time scale.
    /// </summary>
    public void ShowUi()
    {
        var sequence = DOTween.Sequence();
        
        sequence
            .Append(equipment.transform.DOLocalMoveY(equipmentPosition.y, animationDuration).SetEase(showEase,
                animationOvershoot))
            .Join(artifactPanel.transform.DOLocalMoveY(artifactPanelPosition.y, animationDuration).SetEase(showEase,
                animationOvershoot));
            
        sequence.SetUpdate(true);
        
        // Button hints reappear inside the same sequence as the panel tweens.
        equipment.ShowButtonHints(sequence, animationDuration);

        if (animateOnlyDownPart)
        {
            return;
        }
            
        sequence
            .Join(statisticPanel.DOLocalMoveY(statisticPanelPosition.y, animationDuration).SetEase(hideEase, animationOvershoot))
            .Join(currencies.DOLocalMoveY(currenciesPosition.y, animationDuration).SetEase(hideEase,
                animationOvershoot))
            .Join(killCombo.DOLocalMoveX(killComboPosition.x, animationDuration).SetEase(hideEase,
                animationOvershoot));
        
        if (roomMap != null)
        {
            sequence.Join(roomMap.DOLocalMoveY(roomMapPosition.y, animationDuration).SetEase(hideEase,
                animationOvershoot));
        }
        
        if (miniMap != null)
        {
            sequence.Join(miniMap.DOLocalMoveY(miniMapPosition.y, animationDuration).SetEase(hideEase,
                animationOvershoot));
        }
    }
}
