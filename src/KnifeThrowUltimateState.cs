/*
 * Runs a timed ultimate attack. OnEnter records the start time, spends stamina, flags the ultimate
 * as in progress, has the equipped weapon ultimate shoot projectiles from the injected factory,
 * and starts an FMOD sound. IsPerforming stays true until the attack-duration stat has elapsed
 * since entry. OnExit consumes the ultimate, clears the in-progress flag, hides the attack point,
 * restores audio pitch, and stops and releases the sound handle kept from entry, so OnEnter must
 * run before OnExit.
 */
using FMOD.Studio;
using Managers;
using Models;
using Projectiles;
using UnityEngine;
using Zenject;
using ScrObj.PlayerEquipments.DamagingEquipments;

public class KnifeThrowUltimateState : State
{
    
    private PlayerStateBehaviour playerContext;      
       
    private readonly Transform attackPoint;
    private readonly AudioSource audioSource;
    private EffectManager effectManager;
    private readonly AudioClip[] audioClips;
    private readonly StatsManagerPlayer statsManager;
    private readonly string animatorId;
    private HummerSplash.Pool splashPool;
    private float startTime;
    private IFactory<Vector2, Projectile> arrowFactory;
    private EventInstance ultimateSound;
    public override string Id { get; }

    public float StaminaCost { get; private set; }
    /// <summary>
    /// Duration is read live from the stats on every check, so a stat change mid-ultimate moves the
    /// end. For example, start 10.0 with duration 0.5 stays true through 10.5.
    /// </summary>
    public override bool IsPerforming => Time.time <= startTime + duration;
    private Animator animator => playerContext.Animator;
    private Vector2 direction => playerContext.TargetManager.Direction.Value;
    private WeaponView weaponView => playerContext.WeaponView;

    private float duration => playerContext.StatsManagerPlayer.AttackStats.AttackDuration.Value;

    public KnifeThrowUltimateState(PlayerStateBehaviour context, IFactory<Vector2, Projectile> arrowFactory, 
        float staminaCost, string id) 
        : base(id, context)
    {
        playerContext = context;       
        attackPoint = context.AttackPoint;
        statsManager = context.StatsManagerPlayer;        
        audioSource = context.AudioContainer.commonAudioSource;
        StaminaCost = staminaCost;
        this.arrowFactory = arrowFactory;
        Id = id;
    }

    public override void OnEnter()
    {
        startTime = Time.time;
        // Deducts the fixed cost given to the constructor, not a stat-driven cost.
        statsManager.Stamina.ChangeAt(-StaminaCost, false);
        // Forcing the notify makes subscribers react even if the flag was already true.
        playerContext.UltimateManager.UltimateInProgress.SetValueAndForceNotify(true);
       ((KnifeThrowUltimate)playerContext.UltimateManager.WeaponUltimate).Shoot(arrowFactory, playerContext.gameObject);
       ultimateSound = playerContext.AudioManagerFmod.Play(new FmodAudioData("Actors/Players/Classes/Rogue/DaggerShot", 
           playerContext.transform));
    }

    public override void OnExit()
    {
        playerContext.UltimateManager.Use();
        playerContext.UltimateManager.UltimateInProgress.SetValueAndForceNotify(false);
        attackPoint.gameObject.SetActive(false);
        audioSource.pitch = 1;
        // The sound is allowed to fade out, and the handle is released so the event instance is
        // freed once it stops.
        ultimateSound.stop(STOP_MODE.ALLOWFADEOUT);
        ultimateSound.release();
    }
}
