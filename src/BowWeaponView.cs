/*
 * Drives the bow held in the primary hand. It keeps a typed Bow reference, raises OnWeaponChange
 * when new bow settings arrive, and swaps the front sprite between charged and released states.
 * While the player aims it switches between two transform modes. The aiming stream is filtered by
 * the player's current state type, so aiming input during the three listed states leaves the mode
 * unchanged. Awake stores the starting transform values, and ResetTransform restores them whenever
 * directional scaling is turned back on.
 */
using Custom;
using Models;
using ScrObj;
using UniRx;
using UnityEngine;
using Zenject;

public class BowWeaponView : DamagingEquipmentView<BowWeapon>
{
    /// <summary>
    /// Copies the inherited equipment field in Awake; Change replaces it only when the new settings
    /// are a BowWeapon.
    /// </summary>
    public BowWeapon Bow { get; private set; }
    public Subject<BowWeapon> OnWeaponChange = new Subject<BowWeapon>();

    [SerializeField] private DirectionalScaling directionalScaling;
    [SerializeField] private LookingDirectionView lookingDirectionView;
    [SerializeField] private SecondaryHandView secondaryHandView;
    [SerializeField] private PrimaryHandView primaryHandView;
    [SerializeField] private VerticalPositionSpriteSorting verticalPositionSpriteSorting;

    private Vector3 startPosition;
    private Vector3 startRotation;
    private Vector3 startScale;

    private ITriggersHandler triggersHandler;
    private ModifiersSlotsSettings settings;
    private PlayerInputManager playerInputManager;
    private PlayerStateBehaviour player;

    protected override float MinChargeDamageMultiplier => playerStats.ShootData.minChargeDamageMultiplier;
    protected override float MaxChargeDamageMultiplier => playerStats.ShootData.maxChargeDamageMultiplier;

    [Inject]
    private void Init(ITriggersHandler triggersHandler, ModifiersSlotsSettings settings, PlayerInputManager playerInputManager, EffectFactory effectFactory, PlayerStateBehaviour player)
    {
        this.triggersHandler = triggersHandler;
        this.settings = settings;
        this.playerInputManager = playerInputManager;
        this.player = player;

        // Builds the alternate-shot modifier slot, fed by the alt projectile hit trigger and by
        // the slot settings stored under the AltShoot key.
        Slot = new Modifiers.ModifierSlot(triggersHandler.OnAltProjectileHit, settings.Settings[KeyStorages.ModifierSlotKeyStorage.AltShoot], effectFactory);
        
    }

    protected void Awake()
    {
        // Awake runs before Start, so Bow and the stored transform exist before the aiming
        // subscription can call ResetTransform.
        Bow = equipment;

        InitTransform();
    }

    protected override void Start()
    {
        // Aiming turns directional scaling off and looking-direction rotation on, and releasing
        // aim does the reverse; for example isAiming true calls SetActiveDirectionalScaling(false)
        // and SetActiveLookingDirection(true).
        playerInputManager.Aiming.Where(x => player.CurrentState.Value.GetType() != typeof(States.Player.QueueUltimateStatePlayer) && player.CurrentState.Value.GetType() != typeof(States.Player.ShotgunUltimateStatePlayer) && player.CurrentState.Value.GetType() != typeof(MineStatePlayer)).Subscribe(isAiming =>
        {
            SetActiveDirectionalScaling(!isAiming);
            SetActiveLookingDirection(isAiming);
        }).AddTo(this);

        // base.Start wires the charge-to-damage and perfect-attack subscriptions after the aiming
        // one.
        base.Start();
    }

    public override void Show()
    {
        base.Show();

        // Sets the uncharged front sprite after showing, so a bow shown again does not keep a
        // charged sprite.
        Release();
    }

    public void Charge()
    {
        
        frontImage.sprite = equipment.ChargedSprite;
    }

    public void Release()
    {
        frontImage.sprite = equipment.FrontSprite;
    }

    public override void Change(EquipmentInfo newEquipmentInfo)
    {
        // Settings that are not a BowWeapon are ignored entirely: there is no base change, no
        // event, and Bow keeps its value.
        if (!(newEquipmentInfo.settings is BowWeapon newEquipment))
            return;

        base.Change(newEquipmentInfo);
        Bow = newEquipment;
        OnWeaponChange.OnNext(newEquipment);

        // Every view in the secondary hand is hidden after a bow change.
        secondaryHandView.EquipmentViews.ForEach(x => x.Hide());
    }

    # region Transform

    private void InitTransform()
    {
        startPosition = transform.localPosition;
        startRotation = transform.localEulerAngles;
        startScale = transform.localScale;
    }

    public void ResetTransform()
    {
        transform.localPosition = startPosition;
        transform.localEulerAngles = startRotation;
        transform.localScale = startScale;
    }

    public void SetActiveSorting(bool status)
    {
        verticalPositionSpriteSorting.enabled = status;
    }

    public void SetActiveLookingDirection(bool status)
    {
        lookingDirectionView.enabled = status;
    }

    public void SetActiveDirectionalScaling(bool status)
    {
        directionalScaling.enabled = status;

        if (!status)
        {
            // Disabling scaling also sets the scaling transform's local x and y scale back to 1.
            directionalScaling.transform.localScale = Vector2.one;
        }
        else
        {
            // Re-enabling first restores the stored start transform, then lets DirectionalScaling
            // recompute from that baseline.
            ResetTransform();
            directionalScaling.UpdateTransform();
        }
    }

    #endregion
}
