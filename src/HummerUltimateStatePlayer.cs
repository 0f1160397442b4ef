/*
 * Runs the hammer ultimate. Entry pays a stamina cost, raises the UltimateInProgress flag, aims
 * the attack point along the target direction, plays the clip, triggers the slam and weapon
 * attack, plays a randomly pitched sound and raises the primary weapon's sorting layers. Exit
 * consumes the ultimate, hides the attack point, restores pitch and sorting, and lowers the flag.
 * IsPerforming lasts for the attack duration stat after entry.
 */
using Models;
using UnityEngine;
using ScrObj.PlayerEquipments.DamagingEquipments;

public class HummerUltimateStatePlayer : State
{
    public float StaminaCost { get; private set; }
    public override bool IsPerforming => Time.time <= startTime + duration;
    public override string Id { get; }

    private PlayerStateBehaviour playerContext;
    private Animator animator => playerContext.Animator;
    private Transform attackPoint;
    private Vector2 direction => playerContext.TargetManager.Direction.Value;
    private readonly AudioSource audioSource;
    private EffectManager effectManager;
    private readonly AudioClip[] audioClips;
    private readonly Managers.StatsManagerPlayer statsManager;
    private readonly string animatorId;
    private WeaponView weaponView => playerContext.WeaponView;
    private HummerSplash.Pool splashPool;
    private float startTime;
    private float duration => playerContext.StatsManagerPlayer.AttackStats.AttackDuration.Value;

    public HummerUltimateStatePlayer(PlayerStateBehaviour context,
        HummerSplash.Pool splashPool,
        float staminaCost,
        AudioClip[] audioClips,
        string id, string animatorId)
        : base(id,
            context)
    {
        this.playerContext = context;
        attackPoint = context.AttackPoint;
        statsManager = context.StatsManagerPlayer;
        audioSource = context.AudioContainer.commonAudioSource;
        this.StaminaCost = staminaCost;
        this.splashPool = splashPool;
        this.audioClips = audioClips;
        this.animatorId = animatorId;
        Id = id;
    }

    public override void OnEnter()
    {
        startTime = Time.time;
        statsManager.Stamina.ChangeAt(-StaminaCost);
        // SetValueAndForceNotify notifies subscribers even when the flag already holds the same
        // value.
        playerContext.UltimateManager.UltimateInProgress.SetValueAndForceNotify(true);

        var direction = this.direction;
        if (attackPoint != null)
        {
            attackPoint.gameObject.SetActive(true);
            attackPoint.localPosition = GetAttackPointPosition(direction);
            var normalized = direction.normalized;
            // Atan2 gives the direction's angle in degrees from the positive x axis, so straight
            // up gives 90; the attack point is spun by that angle around z.
            var angle = Mathf.Atan2(normalized.y, normalized.x) * Mathf.Rad2Deg;
            attackPoint.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
        }

        animator.Play(Animator.StringToHash(animatorId));
        animator.SetFloat("directionY", MyNumber.ToNearestOne(direction.y));
        (playerContext.UltimateManager.WeaponUltimate as HummerUltimate).Slam(splashPool, playerContext);
        weaponView.Attack(direction);
        // Pitch is set on the shared common audio source and put back to 1 in OnExit.
        audioSource.pitch = Random.Range(.95f, 1.05f);
        new AudioShot(playerContext.AudioContainer.commonAudioSource, new[]
        {
            audioClips[Random.Range(0, audioClips.Length)]
        });
        playerContext.AudioManagerFmod.Play(new FmodAudioData("SFX/ArrowShoot", playerContext.transform));

        playerContext.PrimaryDirectionalSpriteSortings.ForEach(x =>
            x.AddLayer(playerContext.AdditionalLayerForPrimaryWeapon, direction));
    }

    public override void OnExit()
    {
        playerContext.UltimateManager.Use();
        if (attackPoint != null)
        {
            attackPoint.gameObject.SetActive(false);
        }
        audioSource.pitch = 1;
        playerContext.UltimateManager.UltimateInProgress.SetValueAndForceNotify(false);
        // This subtracts the same layer offset that OnEnter added, using the direction as read at
        // exit.
        playerContext.PrimaryDirectionalSpriteSortings.ForEach(x =>
            x.AddLayer(-playerContext.AdditionalLayerForPrimaryWeapon, direction));
    }

    private Vector2 GetAttackPointPosition(Vector2 direction)
    {
        // The unit direction is shrunk to length 1/6 and then stretched. For upward aims, x is
        // doubled and widened by 1 + 5y while y is scaled by 2.5; otherwise only x is doubled.
        // Example: up (0,1) gives (0, 0.417), right (1,0) gives (0.333, 0), and down (0,−1) stays
        // (0, −0.167).
        var normalized = direction.normalized / 6f;
        var x = normalized.y > 0 ? normalized.x * 2f * (1 + normalized.y * 5f) : normalized.x * 2f;
        var y = normalized.y > 0 ? normalized.y * 2.5f : normalized.y;

        normalized = new Vector2(x, y);
        return normalized;
    }
}
