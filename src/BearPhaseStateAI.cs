/*
 * Runs a timed enemy phase. On entry it plays the same animation state on the body and aura
 * animators, starts one or two sounds, and gives a single FearPlayerEffect instance to each player
 * that has an ICommunicate component. While the fear predicate holds, each Tick pulses the aura
 * sprite's alpha. OnExit hides the aura and switches the aura animator to its Attack state.
 * IsPerforming stays true for duration seconds after StartTime, which OnEnter sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Communicate;
using DG.Tweening;
using Effects.Base;
using Effects.Concrete;
using Managers;
using Models;
using UnityEngine;
using VikingCrew.Tovarisch.Extensions;

/// <summary>
///     Состояние ИИ "Фаза медведя"
/// </summary>
public class BearPhaseStateAI : State
{
    /// <summary>
    /// Public, so other code can read or move the phase clock; IsPerforming and the alpha pulse
    /// both measure from it.
    /// </summary>
    public float StartTime;

    private const float throttleAudioTime = 0f;

    private readonly Animator animator;

    private readonly Animator auraAnimator;

    private readonly AudioManagerFmod audioManager;

    private readonly ResourcesManager resourcesManager;

    private readonly PlayersManager playersManager;

    private readonly FmodAudioData audioData;

    private readonly FmodAudioData audioData2;

    private readonly EffectFactory effectFactory;

    private readonly EnemyFactory enemyFactory;

    private readonly List<EnemyStateBehaviour> enemies;

    private readonly SpawnPointsContainer spawnPointsContainer;

    private readonly int enemiesCount;

    private readonly float duration;

    private readonly Func<bool> fear;

    private readonly SpriteRenderer auraSpriteRenderer;

    private readonly string animatorId;

    private float tempVolume;
    private bool increaseAlpha;

    public override string Id { get; }

    public override bool IsPerforming => Time.time <= StartTime + duration;

    public BearPhaseStateAI(StateBehaviour context,
        Animator animator,
        Animator auraAnimator,
        AudioManagerFmod audioManager,
        ResourcesManager resourcesManager,
        PlayersManager playersManager,
        SpriteRenderer auraSpriteRenderer,
        FmodAudioData audioData,
        EffectFactory effectFactory,
        EnemyFactory enemyFactory,
        List<EnemyStateBehaviour> enemies,
        SpawnPointsContainer spawnPointsContainer,
        int enemiesCount,
        float duration,
        Func<bool> fear,
        string id,
        FmodAudioData audioData2 = null,
        string animatorId = null) : base(id, context)
    {
        this.animator = animator;
        this.auraAnimator = auraAnimator;
        this.audioData = audioData;
        this.effectFactory = effectFactory;
        this.enemyFactory = enemyFactory;
        this.enemies = enemies;
        this.spawnPointsContainer = spawnPointsContainer;
        this.enemiesCount = enemiesCount;
        this.resourcesManager = resourcesManager;
        this.playersManager = playersManager;
        this.audioData2 = audioData2;
        this.duration = duration;
        this.fear = fear;
        this.auraSpriteRenderer = auraSpriteRenderer;
        this.audioManager = audioManager;
        // Without an explicit animatorId, the state id doubles as the animator state name.
        this.animatorId = animatorId ?? id;
        Id = id;
    }

    public override void Tick()
    {
        // When fear() is false the aura is left untouched, so its alpha keeps whatever value it
        // last had.
        if (!fear())
        {
            return;
        }
        
        // Shifting the sine to 0..2 and dividing by 5 gives alpha in 0..0.4, cycling about every
        // 0.63 s (2π/10). Example: at 0 s after start sin is 0, so alpha is 0.2; at about 0.157 s
        // sin peaks and alpha is 0.4.
        float alpha = (Mathf.Sin((Time.time - StartTime) * 10f) + 1f) / 5f;
        auraSpriteRenderer.color = new Color(auraSpriteRenderer.color.r,
            auraSpriteRenderer.color.g,
            auraSpriteRenderer.color.b,
            alpha);
    }

    public override void OnEnter()
    {
        StartTime = Time.time;
        animator.Play(Animator.StringToHash(animatorId));
        auraAnimator.Play(Animator.StringToHash(animatorId));
        
        // Copies the body's x scale onto the aura so both are mirrored the same way, and keeps the
        // aura's own y and z.
        auraAnimator.transform.localScale =
            new Vector3(animator.transform.localScale.x, auraAnimator.transform.localScale.y, auraAnimator.transform.localScale.z);
        
        // The optional second sound starts before the main one.
        if (audioData2 != null)
        {
            audioManager.Play(audioData2);
        }

        audioManager.Play(audioData);
        
        // One effect object is created, and that same reference is handed to every player below.
        Effect effect = effectFactory.Create(typeof(FearPlayerEffect), 4, null);

        // Players without an ICommunicate component yield null and are skipped by the
        // null-conditional call.
        playersManager.Players
            .Select(x => x.GetComponent<ICommunicate>())
            .ForEach(x => x?.AddEffect(effect));
    }

    public override void OnExit()
    {
        // Zero alpha hides the aura after the phase, whatever value the pulse left it at.
        auraSpriteRenderer.color = new Color(auraSpriteRenderer.color.r,
            auraSpriteRenderer.color.g,
            auraSpriteRenderer.color.b,
            0);
        auraAnimator.Play(Animator.StringToHash("Attack"));
    }
}
