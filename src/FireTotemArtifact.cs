/*
 * A timed totem that, once configured through StartAction, repeatedly looks for an enemy inside a
 * fixed radius and fires a pooled projectile toward it. StartAction stores the firing parameters,
 * sets needStart and schedules the object's destruction. Start then builds the firing stream and
 * starts it only if needStart is already set, so StartAction has to run before Start for the totem
 * to shoot.
 */
using System;
using UniRx;
using UnityEngine;
using Zenject;

public class FireTotemArtifact : MonoBehaviour
{
    private float radius = 3f;
    private Transform attackPoint;
    private Subject<Unit> startStream = new Subject<Unit>();
    private bool needStart;
    private float damage;
    private float speed;
    private float frequency;
    private float lifeTime;
    private TotemFire.Pool pool;
    private Buffs.FireTotemBuff buff;
    private Managers.AudioManagerFmod audioManager;
    private PlayerStateBehaviour player;

    [Inject]
    private void Init(TotemFire.Pool pool, Managers.AudioManagerFmod audioManager)
    {
        this.pool = pool;
        this.audioManager = audioManager;
    }

    private void Awake()
    {
        attackPoint = transform.Find("Attack Point");
    }

    private void Start()
    {
        // Each push to startStream starts an interval of frequency seconds, with frequency read at
        // that moment. Every tick takes one collider on the Enemy or GhostEnemy layers within
        // radius, and ticks that find no collider are dropped.
        startStream.SelectManyLatest(_ => Observable.Interval(TimeSpan.FromSeconds(frequency))).Select(_ =>
                Physics2D.OverlapCircle(transform.position, radius, LayerMask.GetMask("Enemy", "GhostEnemy")))
            .Select(collider => collider == null ? null : collider.transform).Where(x => x != null).Subscribe(enemy =>
            {
                audioManager.Play(new Models.FmodAudioData("SFX/FireTotemShoot", transform,
                    null, 0f, true, true));
                // The shot starts at the "Attack Point" child but aims along the flattened,
                // normalized vector from the totem's own position to the enemy. Its damage is the
                // base value plus the buff's saved DamageModifier.
                pool.Spawn(attackPoint.position,
                    (MyVector.ResetZAxis(enemy.position) - MyVector.ResetZAxis(transform.position)).normalized, player, damage + buff.ImprovementSavableData.DamageModifier, speed, buff);
                
            }).AddTo(this);

        if (needStart)
            startStream.OnNext(Unit.Default);
    }


    public void StartAction(float damage, float speed, float frequency, float lifeTime,
        Buffs.FireTotemBuff buff, PlayerStateBehaviour player)
    {
        this.damage = damage;
        this.speed = speed;
        this.frequency = frequency;
        needStart = true;
        this.buff = buff;
        this.player = player;
        // Destroying the GameObject after lifeTime seconds also disposes the firing stream,
        // because it was bound with AddTo(this).
        Destroy(gameObject,
            lifeTime);
    }
}
