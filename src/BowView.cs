/*
 * Shows the equipped bow in the player's hand and handles its visual states: the front sprite for
 * charged or released, the transform reset used when switching between aiming and facing modes,
 * and which orientation component is active. Init builds the modifier slot fed by projectile hits,
 * Awake stores the bow and the starting local transform, and Start wires aiming input to the
 * orientation switch.
 */
using Custom;
using ScrObj;
using States.Player;
using UniRx;
using UnityEngine;
using Zenject;

public class BowView : DamagingEquipmentView<Bow>
{
    public Bow Bow { get; private set; }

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

    /// <summary>
    /// Charge damage multiplier limits come from the player's shoot data, not from the bow.
    /// </summary>
    protected override float MinChargeDamageMultiplier => playerStats.ShootData.minChargeDamageMultiplier;
    protected override float MaxChargeDamageMultiplier => playerStats.ShootData.maxChargeDamageMultiplier;

    private PlayerInputManager playerInputManager;
    private PlayerStateBehaviour player;

    [Inject]
    private void Init(ITriggersHandler triggersHandler, ModifiersSlotsSettings settings,
        PlayerInputManager playerInputManager, EffectFactory effectFactory, PlayerStateBehaviour player)
    {
        this.triggersHandler = triggersHandler;
        this.settings = settings;
        this.playerInputManager = playerInputManager;
        this.player = player;

        Slot = new Modifiers.ModifierSlot(triggersHandler.OnProjectileHit,
            settings.Settings[KeyStorages.ModifierSlotKeyStorage.Shoot], effectFactory);
    }

    protected void Awake()
    {
        Bow = equipment;
        
        InitTransform();
    }

    protected override void Start()
    {
        SetActiveLookingDirection(false);

        // Aiming matters only when the player uses bow looking direction: aiming hands orientation
        // to LookingDirectionView, otherwise to DirectionalScaling. Updates are skipped while
        // canRotating is false or the state is exactly one of the two ultimate states; the GetType
        // comparison means derived types are not excluded.
        if (player.BowLookingDirection)
        {
            playerInputManager.Aiming.Where(_ => canRotating).Where(x => player.CurrentState.Value.GetType() != typeof(QueueUltimateStatePlayer) && player.CurrentState.Value.GetType() != typeof(ShotgunUltimateStatePlayer)).Subscribe((isAiming =>
            {
                SetActiveDirectionalScaling(!isAiming);
                SetActiveLookingDirection(isAiming);
            })).AddTo(this);
        }

        base.Start();
    }

    public override void Show()
    {
        base.Show();
        
        // Show always starts from the uncharged front sprite.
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

    public override void Change(Models.EquipmentInfo newEquipmentInfo)
    {
        // Settings that are not a Bow leave the view unchanged.
        if (!(newEquipmentInfo.settings is Bow newBow))
        {
            return;
        }

        Bow = newBow;

        // Hides the primary hand's active view, passing true, before base.Change runs.
        if (primaryHandView.ActiveEquipmentView != null)
        {
            primaryHandView.ActiveEquipmentView.Hide(true);
        }

        base.Change(newEquipmentInfo);
    }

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

        // Turning scaling off forces unit scale so no flip is left behind; turning it on restores
        // the stored start transform before DirectionalScaling recomputes from it.
        if (!status)
        {
            directionalScaling.transform.localScale = Vector2.one;
        }
        else
        {
            ResetTransform();
            directionalScaling.UpdateTransform();
        }
    }

    public bool canRotating = true;
}
