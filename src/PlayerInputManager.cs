/*
 * Turns Unity Input System actions and on-screen touch gestures into reactive properties that
 * other game code reads: movement, aim direction, pointer position and a set of button flags.
 * Start wires every stream once. It builds the left-half and right-half touch streams first,
 * because device detection, movement and parry subscribe to them. Press streams are gated by
 * IsEnabled. For Action, UseItem, Attack, Attack2 and AltAttack the release side is not gated, so
 * a held button can still fall back to false after SetActive(false). Flags come in two shapes:
 * held flags that follow performed and canceled, and one-frame pulses (Dash, ParryPerformed,
 * ParryReleased) that turn true and return to false a frame later.
 */
using System;
using System.Linq;
using InputSamples.Drawing;
using InputSamples.Gestures;
using InputSamples.UI;
using Managers;
using UniRx;
using UnityEngine;
using UnityEngine.InputSystem;
using Zenject;

/// <summary>
/// Publishes player input as ReactiveProperty values that consumers subscribe to. Every
/// subscription is tied to this component's lifetime through AddTo(this).
/// </summary>
public class PlayerInputManager : MonoBehaviour
{
    /// <summary>
    /// Values CurrentDeviceType can take. Touch comes from a left-half screen press. The other two
    /// come from the device of whichever control fires an action.
    /// </summary>
    public enum DeviceType
    {
        Touch,
        KeyboardAndMouse,
        Gamepad,
    }

    private Camera cameraMain;

    private LeftStick leftStick;
    private PlayerInput playerInput;
    private GestureController gestureController;
    private DeviceManager deviceManager;

    /// <summary>
    /// Master gate for incoming input, switched by SetActive. It is checked on each event, not at
    /// subscription time, so flipping it takes effect immediately.
    /// </summary>
    public bool IsEnabled { get; private set; } = true;

    /// <summary>
    /// Starts as KeyboardAndMouse and changes only when ObserveInputDevice sees input from a
    /// different device.
    /// </summary>
    public ReactiveProperty<DeviceType> CurrentDeviceType =
        new ReactiveProperty<DeviceType>(DeviceType.KeyboardAndMouse);

    /// <summary>
    /// Touch gesture streams for presses that start on the left half of the screen, where x is at
    /// most halfScreenWidth. They are assigned in GesturesConfigure and stay null until Start has
    /// called it.
    /// </summary>
    private IObservable<SwipeInput> pressPerformedLeft;
    private IObservable<SwipeInput> dragPerformedLeft;
    private IObservable<TapInput> tapPerformedLeft;
    private IObservable<SwipeInput> swipePerformedLeft;
    private IObservable<TapInput> releasePerformedLeft;

    /// <summary>
    /// Same gesture streams for the right half, where x is greater than halfScreenWidth.
    /// </summary>
    private IObservable<SwipeInput> pressPerformedRight;
    private IObservable<SwipeInput> dragPerformedRight;
    private IObservable<TapInput> tapPerformedRight;
    private IObservable<SwipeInput> swipePerformedRight;
    private IObservable<TapInput> releasePerformedRight;

    public PlayerInput PlayerInput => playerInput;

    private Transform playerTransform;
    /// <summary>
    /// Pixel x that splits the screen into the left (movement) and right (parry) touch zones. It is
    /// computed once in Start and is not refreshed afterwards.
    /// </summary>
    private int halfScreenWidth;

    /// <summary>
    /// Last non-trivial heading, always normalized and starting at down. Only values above the
    /// stick threshold update it, so it keeps the previous heading when Movement or Direction drops
    /// to zero.
    /// </summary>
    public readonly ReactiveProperty<Vector2> LastDirection = new ReactiveProperty<Vector2>(Vector2.down);

    /// <summary>
    /// Movement is pushed with SetValueAndForceNotify, so subscribers see every sample, including
    /// repeats of the same vector.
    /// </summary>
    public readonly ReactiveProperty<Vector2> Movement = new ReactiveProperty<Vector2>(Vector2.zero);
    public readonly ReactiveProperty<bool> Dash = new ReactiveProperty<bool>();
    public readonly ReactiveProperty<bool> Attack = new ReactiveProperty<bool>();
    public readonly ReactiveProperty<bool> Attack2 = new ReactiveProperty<bool>();

    /// <summary>
    /// World-space point the player is aiming at. With keyboard and mouse it follows the mouse.
    /// With other devices it sits up to pointerDistance away from the player along the right stick.
    /// </summary>
    public readonly ReactiveProperty<Vector2> PointerPosition = new ReactiveProperty<Vector2>(Vector2.zero);
    public readonly ReactiveProperty<Vector2> Direction = new ReactiveProperty<Vector2>(Vector2.zero);
    public readonly ReactiveProperty<bool> ParryPerformed = new ReactiveProperty<bool>(false);
    public readonly ReactiveProperty<bool> ParryReleased = new ReactiveProperty<bool>(false);

    public readonly ReactiveProperty<bool> Action = new ReactiveProperty<bool>(false);
    public readonly ReactiveProperty<bool> UseItem = new ReactiveProperty<bool>(false);

    public readonly ReactiveProperty<bool> Aiming = new ReactiveProperty<bool>(false);

    public readonly ReactiveProperty<bool> Shield = new ReactiveProperty<bool>(false);

    public readonly ReactiveProperty<bool> AltAttack = new ReactiveProperty<bool>(false);

    /// <summary>
    /// Radius in screen pixels of the virtual touch stick. A drag this far from its anchor counts
    /// as full deflection, and a longer drag pulls the anchor along behind the finger.
    /// </summary>
    private const float dragMovementThreshold = 50f;
    /// <summary>
    /// World units between the player and PointerPosition when a non-mouse direction stick is fully
    /// deflected.
    /// </summary>
    private const float pointerDistance = 3f;
    /// <summary>
    /// Squared magnitude, so the cut-off length is about 0.548. For example, a stick at (0.5, 0)
    /// has squared magnitude 0.25 and is treated as zero.
    /// </summary>
    private const float minStickSqrMagnitude = 0.3f;
    /// <summary>
    /// While true, attack press and release are both dropped. On touch devices movement updates are
    /// dropped as well.
    /// </summary>
    private bool ActionsIsBlocked;

    /// <summary>
    /// Called by Zenject to supply dependencies. OnEnable, Start and LookInputHandle rely on these
    /// fields being set.
    /// </summary>
    [Inject]
    private void Init(PlayerInput playerInput, PlayerStateBehaviour player, DeviceManager deviceManager)
    {
        this.playerInput = playerInput;
        playerTransform = player.transform;
        this.deviceManager = deviceManager;
    }

    private void OnEnable()
    {
        playerInput.Enable();
    }

    /// <summary>
    /// Disables the action map and clears the aiming, alt-attack, dash and attack flags so
    /// consumers do not keep seeing them as held while input is off.
    /// </summary>
    private void OnDisable()
    {
        playerInput.Disable();

        Aiming.Value = false;
        AltAttack.Value = false;
        Dash.Value = false;
        Attack.Value = false;
    }

    private void Start()
    {
        cameraMain = Camera.main;

        // Integer division of the display width. For example, 1920 gives 960, so a touch at x =
        // 960 counts as left and one at 961 as right.
        halfScreenWidth = Screen.currentResolution.width / 2;

        // Must run before the handlers below, because ObserveInputDevice, MovementHandle and
        // ParryHandle read the gesture stream fields it assigns.
        GesturesConfigure(new GestureController(GetComponent<PointerInputManager>()));

        ObserveInputDevice();

        MovementHandle();
        DashHandle();

        AttackAndPrepareGamepadHandle();
        Attack2Handle();
        ParryHandle();
        ActionHandle();
        UseItemHandle();

        AimHandle();
        LookInputHandle();

        AltAttackHandle();

        ShieldHandle();
    }

    /// <summary>
    /// Action is a held flag: true on performed and false on canceled. Only the press side checks
    /// IsEnabled, so a release always resets the flag.
    /// </summary>
    private void ActionHandle()
    {
        var actionPerformed = Observable.FromEvent<InputAction.CallbackContext>(
                action => playerInput.Player.Action.performed += action,
                action => playerInput.Player.Action.performed -= action)
            .SelectTo(true);

        var actionReleased = Observable.FromEvent<InputAction.CallbackContext>(
                action => playerInput.Player.Action.canceled += action,
                action => playerInput.Player.Action.canceled -= action)
            .SelectTo(false);

        Observable.Merge(actionPerformed.Where(_ => IsEnabled), actionReleased)
            .Subscribe(x => Action.Value = x)
            .AddTo(this);
    }

    /// <summary>
    /// Same held-flag pattern as ActionHandle, applied to the UseItem action.
    /// </summary>
    private void UseItemHandle()
    {
        var actionPerformed = Observable.FromEvent<InputAction.CallbackContext>(
                action => playerInput.Player.UseItem.performed += action,
                action => playerInput.Player.UseItem.performed -= action)
            .SelectTo(true);

        var actionReleased = Observable.FromEvent<InputAction.CallbackContext>(
                action => playerInput.Player.UseItem.canceled += action,
                action => playerInput.Player.UseItem.canceled -= action)
            .SelectTo(false);

        Observable.Merge(actionPerformed.Where(_ => IsEnabled), actionReleased)
            .Subscribe(x => UseItem.Value = x)
            .AddTo(this);
    }

    /// <summary>
    /// Combines the keyboard or gamepad Parry action with right-half touch into two one-frame
    /// pulses: ParryPerformed on a press and ParryReleased on a release. A BehaviorSubject named
    /// allowed keeps the keyboard press from firing again until a release or cancel has happened.
    /// </summary>
    private void ParryHandle()
    {
        // Any press on the right half of the screen counts as a parry press. It does not pass
        // through the allowed check.
        var parryPerformedInput = pressPerformedRight.SelectTo(true);

        // Starts true, so the first keyboard parry is accepted. Every accepted parry sets it to
        // false, and a release or a cancel of the Parry action sets it back to true.
        var allowed = new BehaviorSubject<bool>(true);

        // WithLatestFrom reads the current allowed value at the moment of the press. The press
        // passes only when that value is true. The stream is shared so that the subscriptions
        // below all react to the same event.
        var parryPerformedKb = Observable.FromEvent<InputAction.CallbackContext>(
                action => playerInput.Player.Parry.performed += action,
                action => playerInput.Player.Parry.performed -= action)
            .Where(_ => IsEnabled)
            .WithLatestFrom(allowed, (_, a) => a)
            .Where(a => a)
            .SelectTo(true)
            .ShareReplay(1);

        // Every accepted parry press, from keyboard, gamepad or touch.
        var parryPerformedAll = parryPerformedKb.Merge(parryPerformedInput)
            .ShareReplay();

        // Release signal fed by a right-half touch release and also by each accepted keyboard
        // parry press.
        var releaseInput = releasePerformedRight
            .SelectTo(true)
            .Merge(parryPerformedKb)
            .ShareReplay();

        // Re-arms allowed on a release or when the Parry action is canceled.
        Observable.Merge(releaseInput, Observable.FromEvent<InputAction.CallbackContext>(
                action => playerInput.Player.Parry.canceled += action,
                action => playerInput.Player.Parry.canceled -= action)
            .Where(_ => IsEnabled)
            .SelectTo(true))
            .Subscribe(allowed)
            .AddTo(this);

        // Disarms allowed after any accepted parry press.
        parryPerformedAll.SelectTo(false)
            .Subscribe(allowed)
            .AddTo(this);

        // DelayFrame(1) sends false one frame after each true, which turns ParryPerformed into a
        // single-frame pulse instead of a held state.
        var parryPerformedDebounce = parryPerformedAll.SelectTo(false).DelayFrame(1);

        Observable.Merge(parryPerformedAll, parryPerformedDebounce)
            .Subscribe(parry => ParryPerformed.Value = parry)
            .AddTo(this);


        // Same one-frame pulse shape for ParryReleased.
        var parryReleasedDebounce = releaseInput.SelectTo(false).DelayFrame(1);

        Observable.Merge(releaseInput, parryReleasedDebounce)
            .Subscribe(released => ParryReleased.Value = released)
            .AddTo(this);
    }

    /// <summary>
    /// Dash is a pulse: each accepted performed event sets it true, and it drops back to false one
    /// frame later.
    /// </summary>
    private void DashHandle()
    {
        var dashPerformed = Observable.FromEvent<InputAction.CallbackContext>(
                action => playerInput.Player.Dash.performed += action,
                action => playerInput.Player.Dash.performed -= action)
            .Where(_ => IsEnabled)
            .SelectTo(true)
            .ShareReplay();

        var dashDebounce = dashPerformed.SelectTo(false).DelayFrame(1);

        Observable.Merge(dashPerformed, dashDebounce)
            .Subscribe(dash => Dash.Value = dash)
            .AddTo(this);
    }

    /// <summary>
    /// Held attack flag. Only the press checks IsEnabled, while ActionsIsBlocked filters both press
    /// and release, so Attack keeps its current value while blocked.
    /// </summary>
    private void AttackAndPrepareGamepadHandle()
    {
        var attackPerformed = Observable.FromEvent<InputAction.CallbackContext>(
                action => playerInput.Player.Attack.performed += action,
                action => playerInput.Player.Attack.performed -= action)
            .SelectTo(true);

        var attackRelease = Observable.FromEvent<InputAction.CallbackContext>(
                action => playerInput.Player.Attack.canceled += action,
                action => playerInput.Player.Attack.canceled -= action)
            .SelectTo(false);

        Observable.Merge(attackPerformed.Where(_ => IsEnabled), attackRelease)
            .Where(_ => !ActionsIsBlocked)
            .Subscribe(attack => Attack.Value = attack)
            .AddTo(this);
    }

    /// <summary>
    /// Same pattern as the primary attack, applied to Attack2.
    /// </summary>
    private void Attack2Handle()
    {
        var attackPerformed = Observable.FromEvent<InputAction.CallbackContext>(
                action => playerInput.Player.Attack2.performed += action,
                action => playerInput.Player.Attack2.performed -= action)
            .SelectTo(true);

        var attackRelease = Observable.FromEvent<InputAction.CallbackContext>(
                action => playerInput.Player.Attack2.canceled += action,
                action => playerInput.Player.Attack2.canceled -= action)
            .SelectTo(false);

        Observable.Merge(attackPerformed.Where(_ => IsEnabled), attackRelease)
            .Where(_ => !ActionsIsBlocked)
            .Subscribe(attack2 => Attack2.Value = attack2)
            .AddTo(this);
    }


    /// <summary>
    /// Merges the on-screen touch stick, the gamepad stick and four directional keys into Movement.
    /// It also derives LastDirection from Movement and Direction.
    /// </summary>
    private void MovementHandle()
    {
        // Both properties replay their current value on subscribe, but the zero start values fall
        // under the threshold and leave LastDirection at its initial down.
        Observable.Merge(Movement, Direction)
            .Where(_ => IsEnabled)
            .Where(movement => movement.sqrMagnitude > minStickSqrMagnitude)
            .Select(movement => movement.normalized)
            .Subscribe(movement => LastDirection.Value = movement)
            .AddTo(this);

        #region leftstick

        // A left-half touch release becomes a (0, 0) pair, which the Scan below reads as "reset
        // the stick".
        var leftStickReleased = releasePerformedLeft.Select(_ => (Vector2.zero, Vector2.zero));

        // Scan keeps the pair (anchor, finger). The first drag after a reset is taken as-is. After
        // that, the anchor is dragged along so it stays at most dragMovementThreshold pixels from
        // the finger.
        var leftStickDragged = dragPerformedLeft
            .Select(input => (input.StartPosition, input.EndPosition))
            .Merge(leftStickReleased)
            .Scan((Vector2.zero, Vector2.zero), (previous, current) =>
            {
                var previousStart = previous.Item1;
                var currentEnd = current.Item2;

                var startToEndVector = currentEnd - previousStart;
                // A zero anchor means no stick is active, so the incoming drag becomes the new
                // anchor and finger pair unchanged.
                if (previousStart == Vector2.zero)
                {
                    return current;
                }
                else if (currentEnd == Vector2.zero)
                {
                    // A zero finger position only comes from the release mapping above, so the
                    // stick resets.
                    return (Vector2.zero, Vector2.zero);
                }
                else
                {
                    var mag = startToEndVector.magnitude;

                    // Inside the radius the anchor stays put and only the finger position updates.
                    if (mag <= dragMovementThreshold)
                    {
                        return (previousStart, currentEnd);
                    }

                    // The anchor moves toward the finger by mag minus 50. For example, anchor
                    // (100, 100) and finger (100, 180) give mag 80 and a shift of (0, 30), so the
                    // new anchor (100, 130) is exactly 50 px away.
                    var extra = startToEndVector.normalized * -(dragMovementThreshold - mag);

                    previousStart += extra;
                    return (previousStart, currentEnd);
                }
            });

        #endregion leftstick

        // Gamepad stick value, raw. Thresholding happens in the final merge.
        var movementGamepad = Observable.FromEvent<InputAction.CallbackContext>(
                action => playerInput.Player.Movement.performed += action,
                action => playerInput.Player.Movement.performed -= action)
            .Select(ctx => ctx.ReadValue<Vector2>());

        // Each key yields its unit vector on press and zero on release. StartWith(zero) on both
        // halves makes every merged key stream emit at once, which CombineLatest needs before it
        // produces anything.
        var upArrow = Observable.FromEvent<InputAction.CallbackContext>(
                action => playerInput.Player.Up.performed += action,
                action => playerInput.Player.Up.performed -= action)
            .SelectTo(Vector2.up)
            .StartWith(Vector2.zero);

        var upArrowRelease = Observable.FromEvent<InputAction.CallbackContext>(
                action => playerInput.Player.Up.canceled += action,
                action => playerInput.Player.Up.canceled -= action)
            .SelectTo(Vector2.zero)
            .StartWith(Vector2.zero);

        var downArrow = Observable.FromEvent<InputAction.CallbackContext>(
                action => playerInput.Player.Down.performed += action,
                action => playerInput.Player.Down.performed -= action)
            .SelectTo(Vector2.down)
            .StartWith(Vector2.zero);

        var downReleased = Observable.FromEvent<InputAction.CallbackContext>(
                action => playerInput.Player.Down.canceled += action,
                action => playerInput.Player.Down.canceled -= action)
            .SelectTo(Vector2.zero)
            .StartWith(Vector2.zero);

        var rightArrow = Observable.FromEvent<InputAction.CallbackContext>(
                action => playerInput.Player.Right.performed += action,
                action => playerInput.Player.Right.performed -= action)
            .SelectTo(Vector2.right)
            .StartWith(Vector2.zero);

        var rightArrowRelease = Observable.FromEvent<InputAction.CallbackContext>(
                action => playerInput.Player.Right.canceled += action,
                action => playerInput.Player.Right.canceled -= action)
            .SelectTo(Vector2.zero)
            .StartWith(Vector2.zero);

        var leftArrow = Observable.FromEvent<InputAction.CallbackContext>(
                action => playerInput.Player.Left.performed += action,
                action => playerInput.Player.Left.performed -= action)
            .SelectTo(Vector2.left)
            .StartWith(Vector2.zero);

        var leftArrowRelease = Observable.FromEvent<InputAction.CallbackContext>(
                action => playerInput.Player.Left.canceled += action,
                action => playerInput.Player.Left.canceled -= action)
            .SelectTo(Vector2.zero)
            .StartWith(Vector2.zero);

        // Converts the anchor-to-finger offset into a stick value. A reset pair gives zero.
        var newLeftStick = leftStickDragged
            .Select(tuple =>
            {
                var start = tuple.Item1;

                var pos = tuple.Item2 - start;

                float distanceRatio = 1;

                // The ratio equals offset length divided by 50, so the result is offset / 50. A 25
                // px drag gives magnitude 0.5, squared 0.25, which the final threshold zeroes. A
                // 50 px drag gives 1.
                distanceRatio *= pos.magnitude / dragMovementThreshold;

                pos = pos.normalized * distanceRatio;

                return pos;
            });

        // Sums the latest value of each key and normalizes the result. For example, up and right
        // held give (0.707, 0.707), while up and down held cancel to zero.
        var areMoving =
            Observable.CombineLatest(Observable.Merge(upArrow, upArrowRelease),
                Observable.Merge(rightArrow, rightArrowRelease),
                Observable.Merge(leftArrow, leftArrowRelease),
                Observable.Merge(downArrow, downReleased),
                (upVector, rightVector, leftVector, downVector) => upVector + rightVector + leftVector + downVector)
                .Select(x => x.normalized);

        // Values under the threshold become zero rather than being dropped, so releasing a stick
        // still publishes a stop. On touch devices, ActionsIsBlocked freezes movement updates.
        Observable.Merge(Observable.Merge(movementGamepad, newLeftStick), areMoving)
            .Select(x => x.sqrMagnitude > minStickSqrMagnitude ? x : Vector2.zero)
            .Where(_ => IsEnabled)
            .Where(_ => CurrentDeviceType.Value != DeviceType.Touch || !ActionsIsBlocked)
            .Subscribe(movement => Movement.SetValueAndForceNotify(movement))
            .AddTo(this);
    }

    /// <summary>
    /// Tracks which device the player last used. Left-half touch presses map to Touch, and any
    /// Player action mapping event maps to Gamepad or KeyboardAndMouse according to the device of
    /// the control that fired it.
    /// </summary>
    private void ObserveInputDevice()
    {
        var touchInputDevice = pressPerformedLeft.Select(_ => DeviceType.Touch);

        // Aggregate folds one performed stream per action in the Player map into a single merged
        // stream, seeded with the touch stream.
        var inputDevicePerformed = playerInput.Player.Get().actions
            .Select(item => Observable.FromEvent<InputAction.CallbackContext>(
                    action => item.performed += action,
                    action => item.performed -= action)
                .Select(ctx => ctx.control.device is Gamepad ? DeviceType.Gamepad : DeviceType.KeyboardAndMouse))
            .Aggregate(touchInputDevice, (current, inputDevicePerformed) => Observable.Merge(current, inputDevicePerformed));

        // Only actual changes are written, so CurrentDeviceType subscribers are not notified on
        // every input event.
        inputDevicePerformed
            .Where(inputDevice => inputDevice != CurrentDeviceType.Value)
            .Subscribe(inputDevice => { CurrentDeviceType.Value = inputDevice; })
            .AddTo(this);
    }

    /// <summary>
    /// Builds the left and right touch streams from the gesture controller. Each gesture has two
    /// events (plain and "2"), and each is merged into one stream per zone. The zone is decided by
    /// where the touch started or was pressed, not where it currently is.
    /// </summary>
    private void GesturesConfigure(GestureController gestureController)
    {
        // Each FromEvent adds its own handler when subscribed, so the same controller event can
        // feed both the left and the right stream independently.
        var pressPerformedLeft1 = Observable.FromEvent<SwipeInput>(
                action => gestureController.Pressed += action,
                action => gestureController.Pressed -= action)
            .Where(x => x.StartPosition.x <= halfScreenWidth);

        var pressPerformedLeft2 = Observable.FromEvent<SwipeInput>(
                action => gestureController.Pressed2 += action,
                action => gestureController.Pressed2 -= action)
            .Where(x => x.StartPosition.x <= halfScreenWidth);

        // Presses are gated by IsEnabled here, so every consumer of pressPerformedLeft, including
        // device detection, ignores presses while input is disabled.
        pressPerformedLeft = Observable.Merge(pressPerformedLeft1, pressPerformedLeft2)
            .Where(_ => IsEnabled);

        var dragPerformedLeft1 = Observable.FromEvent<SwipeInput>(
                action => gestureController.Dragged += action,
                action => gestureController.Dragged -= action)
            .Where(x => x.StartPosition.x <= halfScreenWidth);

        var dragPerformedLeft2 = Observable.FromEvent<SwipeInput>(
                action => gestureController.Dragged2 += action,
                action => gestureController.Dragged2 -= action)
            .Where(x => x.StartPosition.x <= halfScreenWidth);

        dragPerformedLeft = Observable.Merge(dragPerformedLeft1, dragPerformedLeft2)
            .Where(_ => IsEnabled);

        var tapPerformedLeft1 = Observable.FromEvent<TapInput>(
                action => gestureController.Tapped += action,
                action => gestureController.Tapped -= action)
            .Where(x => x.PressPosition.x <= halfScreenWidth);

        var tapPerformedLeft2 = Observable.FromEvent<TapInput>(
                action => gestureController.Tapped2 += action,
                action => gestureController.Tapped2 -= action)
            .Where(x => x.PressPosition.x <= halfScreenWidth);

        tapPerformedLeft = Observable.Merge(tapPerformedLeft1, tapPerformedLeft2)
            .Where(_ => !IsEnabled);

        var swipePerformedLeft1 = Observable.FromEvent<SwipeInput>(
                action => gestureController.Swiped += action,
                action => gestureController.Swiped -= action)
            .Where(x => x.StartPosition.x <= halfScreenWidth);

        var swipePerformedLeft2 = Observable.FromEvent<SwipeInput>(
                action => gestureController.Swiped2 += action,
                action => gestureController.Swiped2 -= action)
            .Where(x => x.StartPosition.x <= halfScreenWidth);

        swipePerformedLeft = Observable.Merge(swipePerformedLeft1, swipePerformedLeft2)
            .Where(_ => !IsEnabled);

        var releasePerformedLeft1 = Observable.FromEvent<TapInput>(
                action => gestureController.Released += action,
                action => gestureController.Released -= action)
            .Where(x => x.PressPosition.x <= halfScreenWidth)
            .Where(_ => IsEnabled)
            .Select(x => x);

        var releasePerformedLeft2 = Observable.FromEvent<TapInput>(
                action => gestureController.Released2 += action,
                action => gestureController.Released2 -= action)
            .Where(x => x.PressPosition.x <= halfScreenWidth);

        releasePerformedLeft = Observable.Merge(releasePerformedLeft1, releasePerformedLeft2);

        // Right-half streams mirror the left ones with a strict greater-than, so a touch exactly
        // on halfScreenWidth belongs to the left zone.
        var pressPerformedRight1 = Observable.FromEvent<SwipeInput>(
                action => gestureController.Pressed += action,
                action => gestureController.Pressed -= action)
            .Where(x => x.StartPosition.x > halfScreenWidth);

        var pressPerformedRight2 = Observable.FromEvent<SwipeInput>(
                action => gestureController.Pressed2 += action,
                action => gestureController.Pressed2 -= action)
            .Where(x => x.StartPosition.x > halfScreenWidth);

        pressPerformedRight = Observable.Merge(pressPerformedRight1, pressPerformedRight2)
            .Where(_ => IsEnabled);

        var dragPerformedRight1 = Observable.FromEvent<SwipeInput>(
                action => gestureController.Dragged += action,
                action => gestureController.Dragged -= action)
            .Where(x => x.StartPosition.x > halfScreenWidth);

        var dragPerformedRight2 = Observable.FromEvent<SwipeInput>(
                action => gestureController.Dragged2 += action,
                action => gestureController.Dragged2 -= action)
            .Where(x => x.StartPosition.x > halfScreenWidth);

        dragPerformedRight = Observable.Merge(dragPerformedRight1, dragPerformedRight2)
            .Where(_ => !IsEnabled);

        var tapPerformedRight1 = Observable.FromEvent<TapInput>(
                action => gestureController.Tapped += action,
                action => gestureController.Tapped -= action)
            .Where(x => x.PressPosition.x > halfScreenWidth);

        var tapPerformedRight2 = Observable.FromEvent<TapInput>(
                action => gestureController.Tapped2 += action,
                action => gestureController.Tapped2 -= action)
            .Where(x => x.PressPosition.x > halfScreenWidth);

        tapPerformedRight = Observable.Merge(tapPerformedRight1, tapPerformedRight2)
            .Where(_ => !IsEnabled);

        var swipePerformedRight1 = Observable.FromEvent<SwipeInput>(
                action => gestureController.Swiped += action,
                action => gestureController.Swiped -= action)
            .Where(x => x.StartPosition.x > halfScreenWidth);

        var swipePerformedRight2 = Observable.FromEvent<SwipeInput>(
                action => gestureController.Swiped2 += action,
                action => gestureController.Swiped2 -= action)
            .Where(x => x.StartPosition.x > halfScreenWidth);

        swipePerformedRight = Observable.Merge(swipePerformedRight1, swipePerformedRight2)
            .Where(_ => !IsEnabled);

        var releasePerformedRight1 = Observable.FromEvent<TapInput>(
                action => gestureController.Released += action,
                action => gestureController.Released -= action)
            .Where(x => x.PressPosition.x > halfScreenWidth);

        var releasePerformedRight2 = Observable.FromEvent<TapInput>(
                action => gestureController.Released2 += action,
                action => gestureController.Released2 -= action)
            .Where(x => x.PressPosition.x > halfScreenWidth);

        releasePerformedRight = Observable.Merge(releasePerformedRight1, releasePerformedRight2);
    }

    /// <summary>
    /// Aiming follows the Aim action. It becomes true on performed and is forced to false on
    /// canceled, with both sides gated by IsEnabled.
    /// </summary>
    private void AimHandle()
    {
        Observable.FromEvent<InputAction.CallbackContext>(action => playerInput.Player.Aim.performed += action,
                action => playerInput.Player.Aim.performed -= action)
            .Where(_ => IsEnabled)
            .Select(x =>
            {
                // A non-Vector2 value, such as a button, means aiming whenever performed. A stick
                // counts only when pushed past the threshold.
                if (x.ReadValueAsObject() is not Vector2 vector)
                {
                    return true;
                }

                return vector.sqrMagnitude > minStickSqrMagnitude;
            })
            .Subscribe(x => Aiming.SetValueAndForceNotify(x))
            .AddTo(this);

        Observable.FromEvent<InputAction.CallbackContext>(action => playerInput.Player.Aim.canceled += action,
                action => playerInput.Player.Aim.canceled -= action)
            .Where(_ => IsEnabled)
            .Subscribe(x => { Aiming.SetValueAndForceNotify(false); })
            .AddTo(this);
    }

    /// <summary>
    /// Shield follows the same performed and canceled pattern as Aim, with both sides gated by
    /// IsEnabled.
    /// </summary>
    private void ShieldHandle()
    {
        Observable.FromEvent<InputAction.CallbackContext>(action => playerInput.Player.Shield.performed += action,
                action => playerInput.Player.Shield.performed -= action)
            .Where(_ => IsEnabled)
            .Select(context =>
            {
                // A float value, such as a trigger or button, maps to Vector2.one, whose squared
                // magnitude of 2 always passes the threshold. Any other value is read as a stick
                // and must exceed the threshold.
                if (context.ReadValueAsObject() is not float)
                {
                    return context.ReadValue<Vector2>();
                }

                return Vector2.one;
            })
            .Select(x => x.sqrMagnitude > minStickSqrMagnitude)
            .Subscribe(x => Shield.SetValueAndForceNotify(x))
            .AddTo(this);

        Observable.FromEvent<InputAction.CallbackContext>(action => playerInput.Player.Shield.canceled += action,
                action => playerInput.Player.Shield.canceled -= action)
            .Where(_ => IsEnabled)
            .Subscribe(x => { Shield.SetValueAndForceNotify(false); })
            .AddTo(this);
    }

    /// <summary>
    /// Updates PointerPosition and Direction every frame. DeviceManager decides which of the two
    /// branches runs, so only one writes per frame.
    /// </summary>
    private void LookInputHandle()
    {
        Observable.EveryUpdate()
            .Where(_ => IsEnabled)
            .Select(context => playerInput.Player.MousePos.ReadValue<Vector2>())
            .Where(_ => deviceManager.IsKeyboardAndMouse())
            .Subscribe(mouseScreenPosition =>
            {
                // Skips the frame when there is no main camera, because the screen-to-world
                // conversion needs one.
                if (Camera.main == null)
                {
                    return;
                }

                // The mouse position is converted to world space. Direction becomes the unit
                // vector from the player to that point.
                var mouseWorldPosition = (Vector2)Camera.main.ScreenToWorldPoint(mouseScreenPosition);
                PointerPosition.SetValueAndForceNotify(mouseWorldPosition);
                Direction.SetValueAndForceNotify((mouseWorldPosition - (Vector2)playerTransform.position).normalized);
            })
            .AddTo(this);

        // Non-mouse branch that reads the Direction action, typically a right stick. A reading
        // under the threshold becomes zero, which puts the pointer on the player.
        Observable.EveryUpdate()
            .Where(_ => IsEnabled)
            .Select(context => playerInput.Player.Direction.ReadValue<Vector2>())
            .Where(_ => !deviceManager.IsKeyboardAndMouse())
            .Select(x => x.sqrMagnitude > minStickSqrMagnitude ? x : Vector2.zero).Subscribe(direction =>
            {
                // The stick value is not normalized, so the pointer distance scales with
                // deflection. For example, (0, 1) lands 3 units above the player and (0.6, 0)
                // lands 1.8 units to the right.
                var worldPosition = (Vector2)playerTransform.position + direction * pointerDistance;
                PointerPosition.SetValueAndForceNotify(worldPosition);
                Direction.SetValueAndForceNotify(direction);
            })
            .AddTo(this);
    }

    /// <summary>
    /// Held flag for AltAttack. Only the press is gated by IsEnabled, so a release always clears
    /// it.
    /// </summary>
    private void AltAttackHandle()
    {
        var altAttackPerformed = Observable.FromEvent<InputAction.CallbackContext>(
                action => playerInput.Player.AltAttack.performed += action,
                action => playerInput.Player.AltAttack.performed -= action)
            .SelectTo(true);

        var altAttackReleased = Observable.FromEvent<InputAction.CallbackContext>(
                action => playerInput.Player.AltAttack.canceled += action,
                action => playerInput.Player.AltAttack.canceled -= action)
            .SelectTo(false);

        Observable.Merge(altAttackPerformed.Where(_ => IsEnabled), altAttackReleased)
            .Subscribe(b => AltAttack.Value = b)
            .AddTo(this);
    }

    /// <summary>
    /// Turns input handling on or off. It also zeroes Direction and Movement and clears Aiming,
    /// with forced notifications so subscribers always hear the reset. LastDirection keeps its
    /// value because the zero vectors fall under the threshold.
    /// </summary>
    public void SetActive(bool value)
    {
        IsEnabled = value;

        Direction.SetValueAndForceNotify(Vector2.zero);
        Movement.SetValueAndForceNotify(Vector2.zero);
        Aiming.SetValueAndForceNotify(false);
    }
}
