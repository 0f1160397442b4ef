/*
 * Performs the player's jump-and-shoot; entry does nothing without a bow view. Entry pays shoot
 * stamina, records the start time, locks body rotation and moves the player to the BatteringRam
 * layer, then plays a DOTween sequence that lifts and scales the graphics and shadow and brings
 * them back. When that sequence completes, jump projectiles are fired if the grounded index is
 * non-zero, rotation returns and the weapon view replaces the bow. While airborne, a fixed-update
 * push follows the direction input. Exit restores the Player layer.
 */
using System;
using DG.Tweening;
using Managers;
using Managers.Target;
using Projectiles;
using UniRx;
using UnityEngine;
using Zenject;

public class JumpStatePlayer : State
{
    public Subject<Projectile> OnShoot;

    public override string Id { get; }

    public IObservable<Unit> OnEnterState => onEnter;
    public IObservable<Unit> OnExitState => onExit;

    public Func<bool> IsJump => () => isJump;
    /// <summary>
    /// True for flyTime seconds after StartJumpTime, matching the sequence's length of two
    /// half-flyTime loops.
    /// </summary>
    public override bool IsPerforming => Time.time <= StartJumpTime + flyTime;
    private PlayerStateBehaviour playerContext;

    private Transform transform;
    private Vector2 shootDirection;

    private TargetManager targetManager;
    private StatsManagerPlayer statsManager;
    private BowView bowView => playerContext.BowView;
    private bool isJump;
    private Sequence flySequence;
    private float upNess;
    private float scaling;
    private Transform gfx;
    private Transform shadow;
    private float flyTime;
    private Func<Vector3> direction;
    private JumpProjectile.Factory jumpProjectileFactory;
    private float staminaCost => playerContext.StatsManagerPlayer.ShootStats.ShootStaminaCost.Value;

    private readonly Subject<Unit> onEnter = new();
    private readonly Subject<Unit> onExit = new();
    public Subject<Unit> OnComplete = new();

    public float StartJumpTime { get; private set; }

    private float afterJumpImmunityTime = .3f;
    private Vector3 gfxStartPosition;
    private CompositeDisposable disposable = new();
    private DirectionalTransform[] bodyDirectionalTransforms;

    public JumpStatePlayer(PlayerStateBehaviour context, Transform gfx, Transform shadow,
        float flyDuration, Func<Vector3> direction,
        JumpProjectile.Factory jumpProjectileFactory, float upNess, float scaling,
        DirectionalTransform[] bodyDirectionalTransforms, string id)
        : base(id, context)
    {
        playerContext = context;
        targetManager = context.TargetManager;
        transform = context.transform;
        statsManager = context.StatsManagerPlayer;
        this.shadow = shadow;
        this.gfx = gfx;
        this.jumpProjectileFactory = jumpProjectileFactory;
        this.bodyDirectionalTransforms = bodyDirectionalTransforms;
        flyTime = flyDuration;
        this.upNess = upNess;
        this.scaling = scaling;
        this.direction = direction;
        OnShoot = new Subject<Projectile>();

        gfxStartPosition = gfx.localPosition;
        Id = id;
    }

    public override void OnEnter()
    {
        if (bowView == null) return;

        onEnter.OnNext(Unit.Default);
        statsManager.Stamina.ChangeAt(-staminaCost);
        // Clearing drops the previous jump's completion and push subscriptions, so each entry
        // keeps only its own.
        disposable.Clear();

        StartJumpTime = Time.time;
        DisablePlayerRotation();
        playerContext.gameObject.layer = LayerMask.NameToLayer("BatteringRam");

        // First() reacts to a single emission of the shared OnComplete subject. Do runs the
        // landing logic before Subscribe swaps the weapon views back.
        StartFly(direction())
            .First()
            .Do(_ =>
            {
                // Projectiles are created only when isGroundedIndex is non-zero. Rotation is
                // re-enabled and isJump is cleared either way.
                if (playerContext.isGroundedIndex.Value != 0)
                {
                    var projectiles = bowView.Bow.ShootLogic.Shoot(
                        targetManager,
                        jumpProjectileFactory,
                        transform.gameObject,
                        statsManager
                    );
                    foreach (var projectile in projectiles)
                    {
                        OnShoot.OnNext(projectile);
                    }
                }

                EnablePlayerRotation();
                isJump = false;
            })
            .Subscribe(_ =>
            {
                playerContext.WeaponView.Show();
                bowView.Hide();
                bowView.AttackCharge.Reset();
            })
            .AddTo(disposable);

        // Each physics step adds a force of 50 times the direction while the jump is active and
        // the direction is non-zero. For example, (1,0,0) pushes 50 along x.
        Observable.EveryFixedUpdate()
            .Where(_ => direction() != Vector3.zero && IsJump())
            .Subscribe(_ =>
            {
                playerContext.Rigidbody.AddForce(direction() * 50);
            }).AddTo(disposable);
    }

    public override void OnExit()
    {
        onExit.OnNext(Unit.Default);
        playerContext.gameObject.layer = LayerMask.NameToLayer("Player");
    }

    private IObservable<Unit> StartFly(Vector3 localDirection)
    {
        // Killing a running sequence stops its tweens without running its OnComplete callback.
        flySequence?.Kill();
        flySequence = DOTween.Sequence();

        // isJump is set when the sequence starts. Example with flyTime 0.6 and upNess 1: the
        // graphics move to local height 1 over 0.3 s and return by 0.6 s, while the graphics and
        // shadow grow to scaling times their x scale and shrink back on the same timing.
        flySequence
            .AppendCallback(() => { isJump = true; })
            .Join(gfx.DOLocalMove(new Vector3(0f, upNess), flyTime / 2)
                .SetLoops(2, LoopType.Yoyo))
            .Join(gfx.DOScale(gfx.localScale.x * scaling, flyTime / 2)
                .SetLoops(2, LoopType.Yoyo)
                .SetEase(Ease.OutSine))
            .Join(shadow.DOScale(shadow.localScale.x * scaling, flyTime / 2)
                .SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutSine))
            .OnComplete(() =>
            {
                // Position returns to the value recorded in the constructor, while the scales are
                // set to one rather than to their scale before the jump.
                gfx.localPosition = gfxStartPosition;
                gfx.localScale = Vector3.one;
                shadow.localScale = Vector3.one;
                OnComplete.OnNext(Unit.Default);
            });
        return OnComplete.AsObservable();
    }

    private void DisablePlayerRotation()
    {
        foreach (var directional in bodyDirectionalTransforms)
        {
            directional.enabled = false;
        }
    }

    private void EnablePlayerRotation()
    {
        foreach (var directional in bodyDirectionalTransforms)
        {
            directional.enabled = true;
            directional.UpdateTransform();
        }
    }
}
