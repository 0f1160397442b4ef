/*
 * Drives a stamina bar from the current player's stamina stats and rebinds whenever PlayersManager
 * reports a player change. While the value is below minStaminaValueToFlicker the background pulses
 * white every frame; at or above it the background returns to dim black. Changes to max stamina
 * resize the bar's mask and update the numeric labels.
 */
using Managers;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using TMPro;

[RequireComponent(typeof(RectTransform))]
public class StaminaSlider : StatsSlider
{
    public Material MainFillImageTempMaterial { get; private set; }

    [SerializeField]
    private Image mainFillImage;
    [SerializeField]
    private Image backgroundImage;
    
    [SerializeField]
    private LayoutElement mask;

    [SerializeField]
    private TMP_Text currentValue;
    [SerializeField]
    private TMP_Text maxValue;

    private PlayersManager playersManager;
    private float staminaFlickerFreq = 6f;
    private float minStaminaValueToFlicker = 30f;
    private float defaultStaminaAlpha = 0.1f;
    private float maxStaminaAlpha = 0.7f;
    private float maxSliderLength = 650;

    private CompositeDisposable playerDisposable = new CompositeDisposable();

    [Inject]
    private void Init(PlayersManager playersManager)
    {
        this.playersManager = playersManager;
    }

    protected override void Awake()
    {
        base.Awake();

        MainFillImageTempMaterial = mainFillImage.material;
        mainFillImage.color = ColorStorage.Knight.StaminaSlider;
    }

    protected override void Start()
    {
        base.Start();

        // sin + 1 runs from 0 to 2, but Lerp clamps t to 0..1. The alpha therefore climbs from 0.1
        // to 0.7 during the lower half of each cycle and holds 0.7 during the upper half, six
        // times a second.
        Observable.EveryUpdate().Where(_ => MainSlider.value < minStaminaValueToFlicker)
            .Select(_ => Mathf.Sin(Time.time * staminaFlickerFreq * 2f * Mathf.PI) + 1)
            .Select(value => Mathf.Lerp(defaultStaminaAlpha, maxStaminaAlpha, value))
            .Subscribe(value => backgroundImage.color = new Color(1f, 1f, 1f, value)).AddTo(this);

        // ObserveEveryValueChanged emits once on subscribe and then on each change, so the dim
        // background is restored when stamina climbs back to the threshold.
        MainSlider.ObserveEveryValueChanged(x => x.value).Where(x => x >= minStaminaValueToFlicker)
            .Subscribe(_ => backgroundImage.color = new Color(0f, 0f, 0f, defaultStaminaAlpha)).AddTo(this);

        // A player that already exists is bound at once; otherwise binding waits for
        // OnPlayerChanged.
        if (playersManager.Player != null)
        {
            SetupPlayer(playersManager.Player);
        }

        playersManager.OnPlayerChanged.Subscribe(_ => SetupPlayer(playersManager.Player)).AddTo(this);
    }

    private void SetupPlayer(PlayerStateBehaviour player)
    {
        // The previous player's subscriptions are disposed so only one player drives the bar, and
        // the new set is tied to this object's lifetime.
        playerDisposable?.Dispose();
        playerDisposable = new CompositeDisposable();
        playerDisposable.AddTo(this);

        player.StatsManagerPlayer.Stamina.MaxValue.ObservableValue.Subscribe(maxStamina =>
        {
            // This runs before maxValue is updated, so the difference uses the old max: minWidth
            // 300, old max 100 and new max 120 give 320, clamped to 0..650.
            mask.minWidth = Mathf.Clamp(mask.minWidth + (maxStamina - MainSlider.maxValue), 0, maxSliderLength);
            MainSlider.maxValue = maxStamina;
            maxValue.text = UnityEngine.Mathf.RoundToInt(MainSlider.maxValue).ToString();
        }).AddTo(playerDisposable);

        player.StatsManagerPlayer.Stamina.ObservableValue.Subscribe(stamina =>
        {
            // Labels show the slider values rounded to whole numbers.
            MainSlider.value = stamina;
            currentValue.text = UnityEngine.Mathf.RoundToInt(MainSlider.value).ToString();
        }).AddTo(playerDisposable);
    }
}
