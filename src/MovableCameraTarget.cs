/*
 * Moves a camera target that is parented to the current player and registered in the camera
 * manager's target group, so the camera leads toward where the player aims. SetupPlayer rebuilds
 * the per-player subscriptions held in playerDisposable whenever the player changes and, after the
 * first player change, whenever the input device changes. Depending on the player's
 * CameraTargetMoveType, the target follows the aim direction only while aiming, or follows the
 * gamepad stick or mouse pointer continuously. Each update also sets the framing transposer's X
 * and Y damping to either the default value or the higher shooting value.
 */
using Managers;
using UnityEngine;
using UniRx;
using Zenject;
using Cinemachine;
using UnityEngine.InputSystem;

public class MovableCameraTarget : MonoBehaviour
{
    private PlayersManager playersManager;
    private CameraManager cameraManager;
    private Managers.DeviceManager deviceManager;
    
    [SerializeField] private float weight=3f;
    /// <summary>
    /// Camera aspect cached at Start. Vertical offsets are multiplied by it so the lead fits a wide
    /// screen.
    /// </summary>
    private float aspectRatio;
    
    private const float defaultDamping = 1f;
    private const float shootDamping = 2f;

    private CompositeDisposable playerDisposable = new CompositeDisposable();
    
    private Vector3 velocity = Vector3.zero;

    [Inject] void Init(PlayersManager playersManager,CameraManager cameraManager,DeviceManager deviceManager)
    {
        this.playersManager = playersManager;
        this.cameraManager = cameraManager;
        this.deviceManager = deviceManager;
    }
    private void Start()
    {
        aspectRatio = Camera.main.aspect;
        // Joins the target group with the inspector weight and zero radius.
        cameraManager.TargetGroup.AddMember(transform,weight,0);
        
        // Covers a player that already exists before OnPlayerChanged emits.
        if(playersManager.Player != null) SetupPlayer();

        playersManager.OnPlayerChanged.Where(_ => gameObject.activeInHierarchy)
            .Subscribe(_ => SetupPlayer()).AddTo(this);
        // Once the first player change has happened, each emission from the input device stream
        // reruns setup, so the device checks below apply to the new device.
        playersManager.OnPlayerChanged.First().SelectManyLatest(_ => deviceManager.InputDevice)
            .Where(_ => gameObject.activeInHierarchy)
            .Subscribe(_ => SetupPlayer()).AddTo(this);
    }

    private void SetupPlayer()
    {
        // Disposing the previous set stops the old player's streams from moving the target or
        // changing the damping.
        playerDisposable?.Dispose();
        playerDisposable = new CompositeDisposable();
        
        var player = playersManager.Player;
        
        // Parenting to the player makes the localPosition offsets below relative to the player.
        transform.SetParent(player.transform);
        
        var transposer = cameraManager.VirtualCamera.Value.GetCinemachineComponent<CinemachineFramingTransposer>();

        if (player.CameraTargetMoveType == CameraTargetMoveType.Movement)
        {
            SetupDirectionMoveType(player, transposer);
            return;
        }
        
        SetupAimMoveType(player,transposer);
    }

    private void SetupAimMoveType(PlayerStateBehaviour stateBehaviour, CinemachineFramingTransposer transposer)
    {
        // Aim mode follows the direction only between aim press and release. With direction (0.5,
        // 0.5), an AimDistance of 4 and an aspect of 1.5, the local offset is (2, 3).
        stateBehaviour.PlayerInputManager.Aiming.Where(x => x)
            .Where(_ => stateBehaviour.BowView != null && stateBehaviour.BowView.Bow != null)
            .SelectManyLatest(_ => stateBehaviour.PlayerInputManager.Direction
                .TakeUntil(stateBehaviour.PlayerInputManager.Aiming.Where(x => !x)))
            .Subscribe(direction =>
            {
                var distance = stateBehaviour.BowView.Bow.AimDistance;
                transform.localPosition = new Vector3(direction.x * distance, direction.y * distance * aspectRatio);

                transposer.m_XDamping = shootDamping;
                transposer.m_YDamping = shootDamping;
            }).AddTo(playerDisposable);
        
        // On release, the target returns to the player's centre and damping goes back to the
        // default.
        stateBehaviour.PlayerInputManager.Aiming.Where(x => !x)
            .Subscribe(_ =>
            {
                transform.localPosition = Vector3.zero;
                transposer.m_XDamping = defaultDamping;
                transposer.m_YDamping = defaultDamping;
            }).AddTo(playerDisposable);
    }

    private void SetupDirectionMoveType(PlayerStateBehaviour stateBehaviour, CinemachineFramingTransposer transposer)
    {
        // Gamepad: the stick direction sets the offset, and a neutral stick (zero) restores the
        // default damping.
        stateBehaviour.PlayerInputManager.Direction
            .Where(_ => stateBehaviour.PlayerInputManager.CurrentDeviceType.Value == PlayerInputManager.DeviceType.Gamepad)
            .Where(_ => stateBehaviour.BowView != null && stateBehaviour.BowView.Bow != null)
            .Subscribe(direction =>
            {
                var distance = stateBehaviour.BowView.Bow.AimDistance;
                transform.localPosition = new Vector3(direction.x * distance, direction.y * distance * aspectRatio);
                
                var damping = direction == Vector2.zero ? defaultDamping : shootDamping;
                transposer.m_XDamping = damping;
                transposer.m_YDamping = damping;
            }).AddTo(playerDisposable);
        
        // Keyboard and mouse: the pointer position is used directly as a world position.
        stateBehaviour.PlayerInputManager.PointerPosition
            .Where(_ => stateBehaviour.PlayerInputManager.CurrentDeviceType.Value == PlayerInputManager.DeviceType.KeyboardAndMouse)
            .Where(_ => stateBehaviour.BowView != null && stateBehaviour.BowView.Bow != null)
            .Subscribe(position =>
            {
                var playerTransform = stateBehaviour.transform;
                var center = playerTransform.position;
                var distance = stateBehaviour.BowView.Bow.AimDistance;
                
                
                // The target sits at the midpoint between player and pointer, clamped to the aim
                // distance. Player (0,0), pointer (10,2), distance 4, aspect 1.5 gives midpoint
                // (5,1), then x is clamped to 4 and y stays 1 within ±6.
                Vector3 pos = (center + (Vector3)position) / 2;
                
                pos.x = Mathf.Clamp(pos.x,
                    center.x - distance, center.x + distance);
                
                pos.y = Mathf.Clamp(pos.y,
                    center.y - distance * aspectRatio, center.y + distance * aspectRatio);

                transform.position = pos;
                
                transposer.m_XDamping = shootDamping;
                transposer.m_YDamping = shootDamping;
            }).AddTo(playerDisposable);
    }
}
