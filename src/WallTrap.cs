/*
 * Trap that starts a cycle when something enters its trigger and no cycle is running. It plays a
 * prepare sound, shoots one arrow downward from the spawn point after shootDelay, then waits
 * throttleTime before rearming with another prepare sound. The whole cycle is one delayed Rx
 * chain.
 */
using System;
using Managers;
using Models;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

public class WallTrap : Trap
{
    [SerializeField] private float throttleTime = 2f;
    [SerializeField] private Transform arrowSpawnPoint;
    [SerializeField] private float shootDelay = 0.5f;

    private AudioManagerFmod audioManager;
    private PechenegArrow.Pool arrowPool;
    private bool inProgress;

    [Inject]
    private void Init(AudioManagerFmod audioManager, PechenegArrow.Pool arrowPool)
    {
        this.audioManager = audioManager;
        this.arrowPool = arrowPool;
    }

    private void Start()
    {
        // The flag is set before the delays, so entries during the wind-up and cooldown (0.5 s and
        // 2 s by default) are dropped. Any collider starts a cycle, because the component lookup
        // does not filter.
        gameObject.OnTriggerEnter2DAsObservable()
            .Where(_ => !inProgress)
            .Do(_ => inProgress = true)
            .Select(x => x.GetComponent<StateBehaviour>())
            .Do(_ => audioManager.Play(new FmodAudioData("SFX/Traps/WallTrapPrepare", transform, null, 0f)))
            .Delay(TimeSpan.FromSeconds(shootDelay))
            .Do(_ =>
            {
                arrowPool.Spawn(arrowSpawnPoint.transform.position, Vector3.down, gameObject);
                audioManager.Play(new FmodAudioData("SFX/Traps/WallTrapAttack", transform, null, 0f));
            })
            .Delay(TimeSpan.FromSeconds(throttleTime))
            .Do(_ =>
            {
                inProgress = false;
                audioManager.Play(new FmodAudioData("SFX/Traps/WallTrapPrepare", transform, null, 0f));
            })
            .Subscribe()
            .AddTo(this);
    }
}
