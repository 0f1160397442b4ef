/*
 * Plays a timed hit reaction for either a player or another character. Entering stamps the start
 * time, inserts a tinted copy of an additive material into the sprite renderers, plays the damage
 * animation, disables an enemy's navigation agent, and plays the hit and voice sounds. The state
 * performs until Duration has passed since entry. Exiting re-enables the agent and removes the
 * tint by material name. For a player every sprite renderer is tinted and the animator gets
 * rounded aim values each tick; otherwise only the single sprite renderer is tinted.
 */
using System.Linq;
using FMODUnity;
using Managers;
using Models;
using UnityEngine;
using UnityEngine.AI;

public class DamageState : State
{
    public sealed override Color StateColor
    {
        get => base.StateColor;
        protected set => base.StateColor = value;
    }
    public override string Id { get; }
    public string AnimatorId { get; }
    public override bool IsPerforming => Time.time <= startTime + Duration;
    public const float ThrottleHitAudioTime = 0.2f;
    public const float ThrottleVoiceAudioTime = 0.2f;
    public readonly float Duration;
    
    private readonly Animator animator;
    private readonly SpriteRenderer spriteRenderer;
    private readonly SpriteRenderer[] playerSpriteRenderers;
    private readonly AudioManagerFmod audioManager;
    private readonly FmodAudioData hitAudioData;
    private readonly FmodAudioData voiceAudioData;
    private readonly NavMeshAgent agent;
    private readonly StateBehaviour context;
    private readonly PlayerStateBehaviour playerContext;
    
    private float startTime;
    private float tempVoiceVolume;

    private string materialName = "Damage Material";
    private Material addColorMaterial;

    public DamageState(StateBehaviour context, FmodAudioData hitAudioData, FmodAudioData voiceAudioData, 
        float duration, string id = "Damage", Color? damageColor = null, string animatorId = null) : base(id, context)
    {
        this.hitAudioData = hitAudioData;
        this.voiceAudioData = voiceAudioData;
        this.context = context;
        // Null unless the context is a player; this check decides which renderers are tinted and
        // whether aim is fed to the animator.
        playerContext = context as PlayerStateBehaviour;
        audioManager = context.AudioManagerFmod;
        animator = context.Animator;
        spriteRenderer = context.SpriteRenderer;
        playerSpriteRenderers = context.SpriteRenderers;
        // Null for non-enemy contexts, so agent toggling is skipped for them.
        agent = (context as EnemyStateBehaviour)?.Agent;
        Duration = duration;

        // Default tint is white at 75 percent alpha unless a damage colour is passed.
        StateColor = new Color(1, 1, 1, 0.75f);
        if (damageColor != null)
        {
            StateColor = damageColor.Value;
        }

        context.ResourcesManager.Materials.TryGetValue("AddColor", out var material);
        // Each state instance gets its own copy of the material, so setting its colour and name
        // leaves the shared resource unchanged.
        addColorMaterial = Object.Instantiate(material);
        // RemoveColorMaterial finds the tint by this name, so the two must stay in step.
        addColorMaterial.name = materialName;
        addColorMaterial.color = StateColor;
        AnimatorId = animatorId ?? id;

        Id = id;
    }

    public override void Tick()
    {
        if(playerContext != null)
        {
            animator.SetFloat("directionY", MyNumber.ToNearestOne(playerContext.TargetManager.Direction.Value.y));
            animator.SetFloat("directionX", MyNumber.ToNearestOne(playerContext.TargetManager.Direction.Value.x));
        }
    }

    public override void FixedTick()
    {
    }

    public override void OnEnter()
    {
        startTime = Time.time;

        if (playerContext != null)
            playerSpriteRenderers.ForEach(InsertColorMaterial);
        else
            InsertColorMaterial(spriteRenderer);

        animator.Play(Animator.StringToHash(AnimatorId));

        if (agent != null)
            agent.enabled = false;
        
        PlayAudio();
    }

    public override void OnExit()
    {
        if (agent != null)
            agent.enabled = true;
        
        if (playerContext != null)
            playerSpriteRenderers.ForEach(RemoveColorMaterial);
        else
            RemoveColorMaterial(spriteRenderer);
    }

    public void InsertColorMaterial(SpriteRenderer spriteRenderer)
    {
        var materials = spriteRenderer.materials.ToList();
        // Inserts right after the first material, so [a, b] becomes [a, tint, b]; index 1 needs at
        // least one existing material.
        materials.Insert(1, addColorMaterial);
        spriteRenderer.materials = materials.ToArray();
    }
    
    public void RemoveColorMaterial(SpriteRenderer spriteRenderer)
    {
        if(spriteRenderer != null)
            spriteRenderer.materials = 
                spriteRenderer.materials.Where(material => !material.name.Contains(materialName)).ToArray();
    }

    public void PlayAudio()
    {
        audioManager.Play(hitAudioData);
        audioManager.Play(voiceAudioData);
    }
}
