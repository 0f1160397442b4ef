/*
 * Drives a melee weapon. It swaps the animator controller to the weapon's own and plays prepare,
 * attack and return animations in the current attack direction. For weapons marked as rotated, it
 * turns a joint toward the movement direction over a short transition. ToggleDirection and
 * ResetDirection switch the attack direction between forward and backward. Charge and damage come
 * from the base class, with multipliers read from the player's attack stats, and changing to a
 * weapon hides the bow view.
 */
using System.Collections;
using UnityEngine;
using ScrObj;
using UniRx;
using Zenject;
using System;
using Custom;
using Modifiers;
using Models;

public class WeaponView : DamagingEquipmentView<Weapon>
{
    /// <summary>
    /// Current swing side; Attack falls back to it when called with Forward.
    /// </summary>
    public AttackDirection AttackDirection { get; private set; } = AttackDirection.Forward;
    public Subject<Weapon> OnWeaponChange = new Subject<Weapon>();

    public const AttackDirection StartDirection = AttackDirection.Forward;
    private const float StartRotationAngle = 0f;

    [Space]
    [SerializeField] private float transitionDuration = 0.2f;

    [Space]
    [SerializeField] public WeaponAnimation Animation;

    [Space]
    [SerializeField] private DirectionalPositioning joint;

    /// <summary>
    /// Handle of the rotation started by Rotate, stopped when Rotate runs again.
    /// </summary>
    private Coroutine rotateCoroutine;

    private Vector2 startPosition;
    private Quaternion startRotation;

    /// <summary>
    /// Last non-zero horizontal movement input, kept with its sign and magnitude.
    /// </summary>
    private float lookingDirectionAxisX = 1f;

    [Space]
    [SerializeField] private BowView bowView;

    protected override float MinChargeDamageMultiplier => StatsManager.AttackStats.MinChargeDamageMultiplier.Value;
    protected override float MaxChargeDamageMultiplier => StatsManager.AttackStats.MaxChargeDamageMultiplier.Value;

    public float AnimationSpeed { get => Animation.Speed; set => Animation.Speed = value; }
    public Animator Animator => Animation.Animator;

    public Weapon Weapon => equipment;

    private ITriggersHandler triggersHandler;
    private ModifiersSlotsSettings settings;
    private PlayerInputManager playerInputManager;
    private PlayerStateBehaviour player;

    [Inject]
    private void Init(ITriggersHandler triggersHandler, ModifiersSlotsSettings settings, PlayerInputManager playerInputManager, EffectFactory effectFactory, PlayerStateBehaviour player)
    {
        this.triggersHandler = triggersHandler;
        this.settings = settings;
        this.playerInputManager = playerInputManager;
        this.player = player;

        // Attack modifier slot, driven by the OnAttack trigger and by the settings stored under
        // the Attack key.
        Slot = new ModifierSlot(triggersHandler.OnAttack, settings.Settings[KeyStorages.ModifierSlotKeyStorage.Attack], effectFactory);
    }

    protected override void Start()
    {
        playerInputManager.Movement.Subscribe(movementDirection =>
        {
            // Zero horizontal input keeps the previous value.
            if (Math.Abs(movementDirection.x) > Mathf.Epsilon)
            {
                lookingDirectionAxisX = movementDirection.x;
            }
        }).AddTo(this);

        base.Start();
    }

    public override void Show()
    {
        base.Show();

        if (equipment != null)
        {
            Animation.AnimatorController = equipment.AnimatorController;
        }

        // The local position and rotation are captured again on every Show.
        startPosition = transform.localPosition;
        startRotation = transform.localRotation;
    }

    public override void ShowInEditor()
    {
        base.ShowInEditor();

        Animation.AnimatorController = equipment != null ? equipment.AnimatorController : null;
    }

    public override void Change(EquipmentInfo newEquipmentInfo)
    {
        if (!(newEquipmentInfo.settings is Weapon newEquipment))
            return;

        base.Change(newEquipmentInfo);
        OnWeaponChange.OnNext(newEquipment);

        bowView.Hide();

        Animation.AnimatorController = equipment.AnimatorController;
    }

    public void Prepare(Vector2 movementDirection)
    {
        Animation.PlayPrepare(AttackDirection, movementDirection);

        Rotate(movementDirection);
    }

    public void PrepareFirstTime(Vector2 movementDirection)
    {
        // Weapons whose first prepare matches the normal one reuse Prepare.
        if (equipment.IsFirstPreparingSame)
        {
            Prepare(movementDirection);
            return;
        }

        Animation.PlayPrepareFirstTime(AttackDirection, movementDirection);

        Rotate(movementDirection);
    }

    public void Attack(Vector2 movementDirection, AttackDirection attackDirection = AttackDirection.Forward)
    {
        // Forward means use the stored direction: when AttackDirection is Backward, Attack(dir)
        // plays Backward, and an explicit Backward always plays Backward.
        AttackDirection chosenDirection = attackDirection == AttackDirection.Forward ? AttackDirection : attackDirection;
        Animation.PlayAttack(chosenDirection, movementDirection);
    }

    public void ReturnFromAttack(Vector2 movementDirection)
    {
        Animation.PlayReturnFromAttack(AttackDirection, movementDirection);

        if (equipment.IsRotated)
        {
            StartCoroutine(RotateRoutine(StartRotationAngle));
        }
    }

    public void ForceReturnFromAttack(Vector2 movementDirection)
    {
        // The animator is forced only while the object is active in the hierarchy; the joint reset
        // below runs even when it is inactive.
        if (gameObject.activeInHierarchy)
        {
            Animation.ForceSetReturnFromAttack(AttackDirection, movementDirection);
        }

        if (equipment.IsRotated)
        {
            // Snaps the joint at once instead of turning it through the coroutine.
            joint.transform.localEulerAngles = new Vector3(0f, 0f, StartRotationAngle);
        }
    }

    public void ReturnFromPrepare(Vector2 movementDirection)
    {
        Animation.PlayReturnFromPrepare(AttackDirection, movementDirection);

        if (equipment.IsRotated)
        {
            StartCoroutine(RotateRoutine(StartRotationAngle));
        }
    }

    public void ResetDirection()
    {
        AttackDirection = AttackDirection.Forward;
    }

    public void ToggleDirection()
    {
        AttackDirection = AttackDirection == AttackDirection.Forward ? AttackDirection.Backward : AttackDirection.Forward;
    }

    private void Rotate(Vector2 movementDirection)
    {
        if (!equipment.IsRotated)
            return;

        // Angle from the horizontal axis on the side of the movement, signed by the vertical input
        // and mirrored by the joint's x scale. Example: movement (1, 1) with positive scale gives
        // 1 * 1 * 45 = 45, and (-1, -1) gives 1 * -1 * 45 = -45.
        float targetZRotation = Mathf.Sign(joint.transform.localScale.x) * Mathf.Sign(movementDirection.y) * Vector2.Angle(Vector2.right * Mathf.Sign(movementDirection.x), movementDirection);

        if(rotateCoroutine != null)
        {
            // A running rotation is stopped, so two routines do not write to the joint at once.
            StopCoroutine(rotateCoroutine);
        }

        rotateCoroutine = StartCoroutine(RotateRoutine(targetZRotation));
    }

    private IEnumerator RotateRoutine(float targetRotationAxisZ)
    {
        float timeElapsed = 0f;

        float startRotationAxisZ = joint.transform.localEulerAngles.z;

        // LerpAngle takes the shorter way round, so a start of 350 and a target of 10 pass through
        // 0.
        while (timeElapsed < transitionDuration)
        {
            joint.transform.localEulerAngles = new Vector3(0f, 0f, Mathf.LerpAngle(startRotationAxisZ, targetRotationAxisZ, timeElapsed / transitionDuration));

            timeElapsed += Time.deltaTime;
            // Advances one step per frame, adding that frame's deltaTime to the elapsed time.
            yield return new WaitForEndOfFrame();
        }

        // The fraction stays below 1 inside the loop, so the exact target is written here at the
        // end.
        joint.transform.localEulerAngles = new Vector3(0f, 0f, targetRotationAxisZ);
    }
}
