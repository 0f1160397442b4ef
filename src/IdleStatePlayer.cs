/*
 * Idle state. Each frame faces the animator toward the target point when one is given, otherwise
 * along the target manager's direction, sets the hasTarget flag and keeps the bow released. On
 * entry it straightens every primary-hand weapon, clears its charge and forces it back from any
 * attack before playing the idle clip.
 */
using System;
using System.Linq;
using UnityEngine;

public class IdleStatePlayer : State
{
    public override string Id { get; }

    private PlayerStateBehaviour playerContext;
    private Animator animator;
    private readonly AudioSource audioSource;
    private readonly AudioClip[] audioClips;
    private readonly Func<Vector2> target;
    private readonly string animatorId;

    private WeaponView[] weaponViews = Array.Empty<WeaponView>();

    private Vector2 direction => playerContext.TargetManager.Direction.Value;

    public IdleStatePlayer(PlayerStateBehaviour context, Func<Vector2> target,
        AudioClip[] audioClips, string id, string animatorId = null)
        : base(
            id,
            context)
    {
        playerContext = context;
        this.target = target;
        animator = context.Animator;
        audioSource = context.AudioContainer.commonAudioSource;
        this.audioClips = audioClips;
        this.animatorId = animatorId ?? id;
        Id = id;

        // Weapon views are collected only when every primary-hand equipment view is a WeaponView.
        // Otherwise the array stays empty and OnEnter skips the weapon reset.
        if (context.Inventory.PrimaryHandView.EquipmentViews.All(x => x is WeaponView))
        {
            weaponViews = context.Inventory.PrimaryHandView.EquipmentViews
                .Select(x => x as WeaponView)
                .ToArray();
        }
    }

    public override void Tick()
    {
        var target = this.target;
        var direct = direction;

        // A zero vector from target means no target, and hasTarget is then 0. Otherwise the facing
        // is the vector from the animator's position to that point.
        if (target() != Vector2.zero)
        {
            var playerPos = target();
            var directionToEnemy = playerPos - (Vector2)animator.transform.position;
            animator.SetFloat("moveX", directionToEnemy.x);
            animator.SetFloat("moveY", directionToEnemy.y);
            animator.SetFloat("directionY", MyNumber.ToNearestOne(directionToEnemy.y));
        }
        else
        {
            animator.SetFloat("moveX", direct.x);
            animator.SetFloat("moveY", direct.y);
            animator.SetFloat("directionY", MyNumber.ToNearestOne(direct.y));
        }

        animator.SetFloat("hasTarget", Convert.ToSingle(target() != Vector2.zero));

        if (playerContext.BowView != null)
        {
            playerContext.BowView.Release();
        }
    }

    public override void OnEnter()
    {
        if (weaponViews.Length > 0)
        {
            // Each weapon's parent is reset to zero rotation about z, so the weapon no longer
            // points along the last aim.
            weaponViews.Select(x => x.transform.parent).ForEach(x =>
                x.localRotation = Quaternion.AngleAxis(0, Vector3.forward));
        }

        if (weaponViews.Length > 0)
        {
            weaponViews.ForEach(x =>
            {
                x.AttackCharge.Reset();
                x.ForceReturnFromAttack(direction);
            });
        }

        animator.Play(Animator.StringToHash(animatorId));
    }
}
