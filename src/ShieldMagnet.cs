/*
 * Pooled magnet effect that catches enemies near it, pulls them in and damages them until
 * PushEnemies releases them. OnSpawned starts four subscriptions that all go into one shared
 * disposable. One adds enemies within the radius to caughtEnemies on each physics step. One keeps
 * the effect in front of the player's aim. One pulls every caught enemy toward the magnet. One
 * damages them on a fixed interval. PushEnemies stops the pull and announces the push. OnDespawned
 * clears the subscriptions and the list, so a reused instance starts empty.
 */
using System;
using System.Linq;
using Actors.Other;
using Custom;
using DG.Tweening;
using Managers;
using Models;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;
using Utils;
using Zenject;

public class ShieldMagnet : MonoBehaviour, IPoolable<PlayerStateBehaviour, float, float, float, float>
{
    [SerializeField] private Transform vfxContainer;
    [SerializeField] private float offsetVFX = 1.3f;

    [SerializeField] private ParticleSystem attractionVFX;
    [SerializeField] private ParticleSystem areaVFX;
    [SerializeField] private ParticleSystem pushVFX;

    public ReactiveCollection<EnemyStateBehaviour> caughtEnemies = new ReactiveCollection<EnemyStateBehaviour>();
    private CompositeDisposable disposable = new CompositeDisposable();


    private PlayerStateBehaviour player;

    private FMOD.Studio.EventInstance startAudio;
    private FMOD.Studio.EventInstance loopAudio;
    private FMOD.Studio.EventInstance endAudio;

    /// <summary>
    /// Multiplier for the pull force, copied from the spawn argument.
    /// </summary>
    private float magnetForse;
    /// <summary>
    /// Set by PushEnemies; it gates only the pull subscription. Catching and damage keep running
    /// after a push.
    /// </summary>
    private bool wasPushed;

    [Inject] private AudioManagerFmod audioManager;
    [Inject] private GlobalEventManager eventManager;

    public void OnDespawned()
    {
        // Disposing the subscriptions also runs the DoOnCancel handler below, which stops and
        // releases the loop sound.
        disposable.Clear();
        caughtEnemies.Clear();
    }

    public void PushEnemies()
    {
        // Detaches every caught enemy from any parent before the push event lists the same enemies
        // as an array.
        caughtEnemies.ForEach(x => { x.transform.SetParent(null); });
        eventManager.OnEnemyPushedEvent.OnNext(
            new GlobalEventManager.PushData(GetType(), caughtEnemies.ToArray()));
        loopAudio.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        loopAudio.release();
        audioManager.Play(new FmodAudioData("Actors/Players/ShieldMagnetOut",
            transform));
        wasPushed = true;
        attractionVFX.Stop();
        areaVFX.gameObject.SetActive(false);
        pushVFX.Play();
    }

    public void OnSpawned(PlayerStateBehaviour player, float inerval, float duration, float radius, float forse)
    {
        magnetForse = forse;
        wasPushed = false;
        attractionVFX.Play();
        areaVFX.gameObject.SetActive(true);
        areaVFX.Play();

        audioManager.Play(new FmodAudioData("Actors/Players/ShieldMagnetIn",
            transform));
        loopAudio = audioManager.Play(new FmodAudioData("Actors/Players/ShieldMagnetLoop",
            transform));
        // Each physics step scans the Enemy and GhostEnemy layers within the radius. A hit counts
        // only if it has an EnemyStateBehaviour that is not already caught, and it is added only
        // when its exact type is neither HubTrainingDummy nor AimTarget. A caught enemy stays in
        // the list even after it leaves the radius.
        Observable.EveryFixedUpdate()
            .Subscribe(a =>
            {
                Physics2D
                    .OverlapCircleAll(transform.position,
                        radius, LayerMask.GetMask("Enemy", "GhostEnemy"))
                    .Select(x => x.GetComponent<EnemyStateBehaviour>()).Where(x =>
                        x != null && !caughtEnemies.Contains(x) && x.GetType() != typeof(HubTrainingDummy) &&
                        x.GetType()!= typeof(AimTarget))
                    .ForEach(x => caughtEnemies.Add(x));
            }).AddTo(disposable);
        // DoOnCancel fires when this subscription is disposed, which ties the loop sound's
        // lifetime to the effect.
        Observable.EveryUpdate().DoOnCancel(() =>
        {
            loopAudio.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            loopAudio.release();
        })
            .Subscribe(a =>
            {
                if (player != null && player.TargetManager != null)
                    if (player.TargetManager.Direction != null &&
                        player.TargetManager.Direction.Value
                            .magnitude > 0)
                    {
                        // This only runs when a player is set and the aim direction is non-zero,
                        // because a zero vector has no usable normal. For example, aim (3,4)
                        // normalizes to (0.6,0.8), and times 1.3 that puts the effect at player +
                        // (0.78,1.04). The container's right axis is then turned to face along the
                        // aim.
                        transform.position = player.transform.position +
                                             (Vector3)player.TargetManager.Direction.Value.normalized *
                                             offsetVFX;
                        vfxContainer.right = player.TargetManager.Direction.Value;
                    }
            }).AddTo(disposable);

        Observable.EveryFixedUpdate().Where(a => !wasPushed)
            .Subscribe(a =>
            {
                caughtEnemies.ForEach(x =>
                {
                    // The force is proportional to distance. An enemy 2 units away with force 5
                    // gets a push of magnitude 10 toward the magnet. The z part is dropped when
                    // the Vector3 goes into the 2D AddForce.
                    var delta = transform.position - x.transform.position;
                    x.Rigidbody.AddForce(delta * (magnetForse));
                });
            }).AddTo(disposable);
        // StartWith(0) makes the first damage tick happen at spawn instead of one interval later.
        Observable.Interval(TimeSpan.FromSeconds(inerval))
            .StartWith(0).Subscribe(
                a =>
                {
                    caughtEnemies.ForEach(x =>
                    {
                        // The damage is the ultimate weapon's damage, tagged with the Ultimate
                        // source. OnPreHit receives the data before DealDamage applies it, and the
                        // returned result goes to OnSpecialHit.
                        var data = new DamageData(player.UltimateManager.WeaponUltimate.Damage, 0, 0, Color.white,
                            player.transform.position, false, x,
                            player, StateReactionType.Empty, Vector2.zero, true, damageSource: DamageSource.Ultimate);
                        if (player != null)
                            player.OnPreHit.OnNext(data);
                        var result = x.DealDamage(data);
                        player.OnSpecialHit.OnNext(result);
                    });
                }).AddTo(disposable);
    }
    public class Pool : MyMonoPool<PlayerStateBehaviour, float, float, float, float, ShieldMagnet>
    {
        public override float DespawnTime { get; } = 0.7f;
    }
}
