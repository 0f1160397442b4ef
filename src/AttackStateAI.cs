/*
 * An enemy attack state that pushes the Rigidbody2D along a direction supplied by a delegate, aims
 * and shows an attack-point object, and plays the attack animation and sound for a fixed duration.
 * OnEnter reads the direction once for the impulse, the attack point and the facing. With
 * ForceMode2D.Force, FixedTick instead re-reads the direction every physics step and applies a
 * shrinking force. Tick can feed the live direction to the animator's moveX and moveY, and OnExit
 * stops the optional loop sound and hides the attack point.
 */
using Managers;
using Models;
using System;
using UnityEngine;

public class AttackStateAI : State
{
    public override string Id { get; }
    public override bool IsPerforming => Time.time <= StartTime + duration;
    public float StartTime { get; private set; }

    const float throttleAudioTime = 0f;
    readonly Animator animator;
    readonly Rigidbody2D rb;
    readonly Transform attackPoint;
    readonly AudioManagerFmod audioManager;
    readonly FmodAudioData commonAudioData;
    readonly FmodAudioData voiceAudioData;
    readonly FmodAudioData audioDataLoop;
    /// <summary>
    /// Invoked again on every use, so a moving target changes the push direction in Force mode and
    /// the animator parameters in Tick.
    /// </summary>
    readonly Func<Vector2> direction;
    readonly float force;
    readonly float forceReduce;
    readonly float duration;
    readonly string animatorId;
    readonly float attackPointOffset;
    readonly ForceMode2D forceMode;
    readonly bool needAnimatorDirection;

    float tempForce;
    float tempVoiceVolume;
    bool needAttackPoint;
    FMOD.Studio.EventInstance audioLoop;

    public AttackStateAI(
        EnemyStateBehaviour context, FmodAudioData commonAudioData, FmodAudioData voiceAudioData,
        Func<Vector2> direction, float force, float duration, string id, string animatorId = null,
        float attackPointOffset = 11, ForceMode2D forceMode = ForceMode2D.Impulse, float forceReduce = 0,
        bool needAnimatorDirection = false, bool needAttackPoint = true, FmodAudioData audioDataLoop = null)
        : base(id, context)
    {
        this.commonAudioData = commonAudioData;
        this.voiceAudioData = voiceAudioData;
        this.direction = direction;
        this.force = force;
        this.duration = duration;
        this.animatorId = animatorId ?? id;
        this.attackPointOffset = attackPointOffset;
        this.forceMode = forceMode;
        this.forceReduce = forceReduce;
        this.needAnimatorDirection = needAnimatorDirection;
        this.needAttackPoint = needAttackPoint;
        this.audioDataLoop = audioDataLoop;
        Id = id;
        audioManager = context.AudioManagerFmod;
        animator = context.Animator;
        rb = context.Rigidbody;
        // When needAttackPoint is false, attackPoint stays null, and OnEnter and OnExit skip all
        // attack-point handling.
        if (needAttackPoint)
        {
            attackPoint = context.AttackPoint;
        }
    }

    public override void Tick()
    {
        if (needAnimatorDirection)
        {
            var moveDirection = direction();
            animator.SetFloat("moveX", moveDirection.x);
            animator.SetFloat("moveY", moveDirection.y);
        }
    }

    public override void FixedTick()
    {
        if (forceMode == ForceMode2D.Force)
        {
            // tempForce starts at force in OnEnter and drops by forceReduce each physics step:
            // force 10 with forceReduce 2 gives 10, 8, 6 and so on, while forceReduce 0 keeps it
            // constant.
            rb.AddForce(direction().normalized * tempForce, forceMode);
            tempForce -= forceReduce;
        }
    }

    public override void OnEnter()
    {
        StartTime = Time.time;
        tempForce = force;
        var direction = this.direction();

        // Impulse is applied once here and Force continuously in FixedTick; ForceMode2D has only
        // these two modes, so each attack uses exactly one of them.
        if (forceMode == ForceMode2D.Impulse)
        {
            rb.AddForce(direction.normalized * force, forceMode);
        }

        if (attackPoint != null)
        {
            attackPoint.gameObject.SetActive(true);
            attackPoint.localPosition = GetAttackPointPosition(direction);
            var normalizedDirection = direction.normalized;
            // Rotates the attack point about z to face the direction; for example, (0, 1) gives 90
            // degrees.
            var angle = Mathf.Atan2(normalizedDirection.y, normalizedDirection.x) * Mathf.Rad2Deg;
            attackPoint.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
        }

        animator.transform.localScale = new Vector3(MyNumber.ToNearestOne(direction.x), 1, 1);
        animator.Play(Animator.StringToHash(animatorId));
        // Plays commonAudioData and falls back to voiceAudioData when it is null.
        audioManager.Play(commonAudioData ?? voiceAudioData);
        if (audioDataLoop != null)
            audioLoop = audioManager.Play(audioDataLoop);
    }

    public override void OnExit()
    {
        audioLoop.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        audioLoop.release();
        attackPoint?.gameObject.SetActive(false);
    }

    Vector2 GetAttackPointPosition(Vector2 direction)
    {
        // Shrinks the unit direction by attackPointOffset, then doubles x; when the direction
        // points upward it also doubles y and widens x by 1 + 5y. With offset 11, (1, 0) gives
        // about (0.18, 0) and (1, 1) gives about (0.17, 0.13).
        var forceDirection = direction.normalized / attackPointOffset;
        var x = forceDirection.y > 0 ? forceDirection.x * 2 * (1 + forceDirection.y * 5) : forceDirection.x * 2;
        var y = forceDirection.y > 0 ? forceDirection.y * 2 : forceDirection.y;
        forceDirection = new Vector2(x, y);
        return forceDirection;
    }
}
