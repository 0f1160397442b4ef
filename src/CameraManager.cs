/*
 * Drives a Cinemachine virtual camera that follows the current player through a target group and
 * shakes on request. The Zenject Init sets the static Instance and adds the player to the target
 * group. It repeats this on each player change while the object is active, and forwards that
 * player's OnCameraShake to Shake. Start sets the confiner bounds and takes the Perlin noise
 * component. A per-frame loop then counts shakeTimer down and fades the noise gain from the start
 * intensity to zero. A blocked shake makes later shakes return early until its timer runs out.
 */
using UnityEngine;
using Cinemachine;
using Zenject;
using UniRx;
using System;
using Managers;

public class CameraManager : MonoBehaviour, IDisposable
{
    public static CameraManager Instance { get; private set; }

    [Inject]
    private void Init(PlayersManager playersManager, BoundingShapeContainer boundingShapeContainer, CinemachineTargetGroup targetGroup)
    {
        Instance = this;
        TargetGroup = targetGroup;
        VirtualCamera.Value = GetComponent<CinemachineVirtualCamera>();
        this.boundingShapeContainer = boundingShapeContainer;
        UpdatePlayerTargetGroup(targetGroup, playersManager);
        playersManager
            .OnPlayerChanged
            .Where(_ => gameObject.activeInHierarchy)
            .Subscribe(_ => UpdatePlayerTargetGroup(targetGroup, playersManager))
            .AddTo(this);
    }
    private void UpdatePlayerTargetGroup(CinemachineTargetGroup targetGroup, PlayersManager playersManager)
    {
        // With no player the previous member and subscription stay as they are.
        if (playersManager.Player == null)
            return;
        // Drops the old player's shake subscription before the new player's is added.
        disposable?.Clear();

        if(lastPlayerTransform != null)
            targetGroup.RemoveMember(lastPlayerTransform);

        lastPlayerTransform = playersManager.Player.transform;
        // Weight 3 and radius 0 in the target group.
        targetGroup.AddMember(lastPlayerTransform, PlayerWeight, 0);

        playersManager
            .Player
            .OnCameraShake
            .Subscribe(tuple => Shake(tuple.Item1, tuple.Item2, false))
            .AddTo(disposable);
    }
    /// <summary>
    /// Example: Shake(2, 0.5) sets the gain to 2, and after 0.25 s the loop gives Lerp(2, 0, 0.5) =
    /// 1. Shakes sent from players pass isBlocked false, so they never set the block.
    /// </summary>
    public void Shake(float intensity, float timer, bool isBlocked = false)
    {
        if (this.isBlocked || !enabled)
            return;

        this.isBlocked = isBlocked;
        noise.m_AmplitudeGain = intensity;
        shakeIntensity = intensity;
        shakeTimer.Value = timer;
        shakeTimerTotal = timer;
    }
    public CinemachineTargetGroup TargetGroup { get; private set; }
    public ReactiveProperty<CinemachineVirtualCamera> VirtualCamera { get; private set; } = new ReactiveProperty<CinemachineVirtualCamera>();

    private Transform lastPlayerTransform;

    private readonly FloatReactiveProperty shakeTimer = new FloatReactiveProperty();
    private float shakeIntensity;
    private float shakeTimerTotal;

    private bool isBlocked;

    private CinemachineBasicMultiChannelPerlin noise;
    private BoundingShapeContainer boundingShapeContainer;

    private const float PlayerWeight = 3f;

    private void Start()
    {
        GetComponent<CinemachineConfiner>().m_BoundingShape2D = boundingShapeContainer.Shape;

        noise = VirtualCamera.Value.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
        noise.m_AmplitudeGain = 0;

        Observable
            .EveryUpdate()
            .Where(_ => shakeTimer.Value > 0)
            .Subscribe(_ =>
            {
                shakeTimer.Value -= Time.deltaTime;
                // The fraction runs from 0 to 1 as the timer falls, and Lerp clamps it once the
                // timer goes below zero.
                noise.m_AmplitudeGain = Mathf.Lerp(shakeIntensity, 0, 1 - shakeTimer.Value / shakeTimerTotal);
            })
            .AddTo(this);
        // The block is lifted on the first timer value at or below zero.
        shakeTimer
            .Where(timer => timer <= 0 && isBlocked)
            .Subscribe(_ => isBlocked = false)
            .AddTo(this);
    }

    /// <summary>
    /// Holds only the current player's shake subscription and is cleared on each player change.
    /// </summary>
    private CompositeDisposable disposable = new CompositeDisposable();
    public void Dispose() => disposable?.Dispose();
}
