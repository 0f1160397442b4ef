/*
 * A pooled projectile that marks its TargetPosition with a red splash circle, flies through the
 * fly manager, and explodes on the first signal from that flight. The explosion looks for players
 * inside the radius, tells Catched whether any were found, plays a catch or fail sound, returns
 * the splash to its pool and disposes itself. Init must run before SetDirection, because
 * SetDirection spawns from splashPool.
 */
using System;
using System.Linq;
using Managers;
using Models;
using Projectiles.ProjectileConstructor.Flyers;
using UniRx;
using UnityEngine;
using Zenject;

public class QuestableGrain : Projectiles.Projectile
{
    [SerializeField] ProjectileFlyManager flyManager;
    [SerializeField] float radius;
    public Vector3 TargetPosition;
    AudioManagerFmod audioManager;
    SplashRadius.Pool splashPool;
    SplashRadius splash;
    GameObject owner;
    public Action<bool> Catched;

    [Inject]
    private void Init(AudioManagerFmod audioManager, SplashRadius.Pool splashPool)
    {
        this.audioManager = audioManager;
        this.splashPool = splashPool;
    }

    public override void SetDirection(Vector3 direction, float lifeTime, GameObject owner)
    {
        // TargetPosition must be set before this call, or the splash appears at the wrong place.
        splash = splashPool.Spawn(TargetPosition, radius, Color.red);
        // First() means only the first emission of the flight triggers the explosion, and the
        // subscription ends with the projectile's disposable.
        flyManager.StartFly(direction).First().Subscribe(_ =>
        {
            Explosion();
        }).AddTo(disposable);
    }

    public override void OnDespawned()
    {
        base.OnDespawned();
        // Unity's overloaded null check skips the reset when the object is already destroyed.
        if (transform == null) 
            return;
        // Resetting both rotations means a pooled instance that is reused starts upright.
        transform.GetChild(0).localRotation = Quaternion.identity;
        transform.rotation = Quaternion.identity;
        owner = null;
    }

    void Explosion()
    {
        // The circle is centred on where the grain actually is, not on TargetPosition, and it
        // checks only the "Player" layer.
        var players = Physics2D.OverlapCircleAll(transform.position, radius, LayerMask.GetMask("Player"))
            .Select(collider => collider.GetComponent<PlayerStateBehaviour>())
            .Where(x => x.GameObject != owner && gameObject.activeInHierarchy)
            .ToArray();
        // Catched is invoked directly, so a handler must be attached before the grain explodes.
        Catched.Invoke(players.Length > 0);
        var fmodAudioData = new FmodAudioData(players.Length > 0 ? "SFX/FireBird/GrainCatch" : "SFX/FireBird/GrainFail", transform);
        audioManager.Play(fmodAudioData);
        splashPool.Despawn(splash);
        Dispose();
    }

    public class Factory : Factories.ObservableFactory<Vector2, QuestableGrain>
    { }
}
