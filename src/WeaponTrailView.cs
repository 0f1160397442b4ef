/*
 * Plays a weapon's swing trail animation, aimed along the current target direction. Awake records
 * the length of each attack direction's Show clip. Show swaps in the weapon's trail controller,
 * then rotates and offsets the trail toward the target and flips the sprite for leftward targets.
 * It scales the animator speed so the clip fits the requested duration, then restarts the clip.
 * Reverse and ResetReverse toggle or clear the same vertical flip that Flip toggles.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Managers.Target;

[ExecuteInEditMode]
public class WeaponTrailView : MonoBehaviour
{
    private const string ShowAnimationNamePrefix = "Show";
    private const string SpeedParameterName = "speed";

    [SerializeField]
    private Animator animator;
    [SerializeField]
    private SpriteRenderer image;
    [Space]
    [SerializeField]
    private float positionOffset;
    [SerializeField]
    private float rotationOffset;

    [Inject]
    private TargetManager targetManager;

    private Dictionary<AttackDirection, float> initDurations = new();
    private bool isReversed;

    public Animator Animator => animator;

    private void Awake()
    {
        // The loop casts each index back to AttackDirection, so the enum values must run from 0 to
        // count-1.
        for (int direction = 0; direction < System.Enum.GetNames(typeof(AttackDirection)).Length; direction++)
        {
            // Durations come from the controller the animator holds at Awake, not from the
            // per-weapon controllers set later.
            initDurations[(AttackDirection)direction] = MyAnimator.GetDuration(animator, ShowAnimationNamePrefix + $"{(AttackDirection)direction}");
        }
    }

    public void Show(Weapon weapon, AttackDirection attackDirection, Vector2 movementDirection, float duration)
    {
        animator.runtimeAnimatorController = weapon.Trail.animatorController;

        Rotate(targetManager.Direction.Value, attackDirection);
        Flip(targetManager.Direction.Value);

        float speed = GetSpeed(attackDirection, duration);
        animator.SetFloat(SpeedParameterName, speed);

        PlayShowAnimationName(weapon, attackDirection, movementDirection);
    }

    public void Reverse()
    {
        image.flipY = !image.flipY;
    }

    public void ResetReverse()
    {
        image.flipY = false;
    }

    private float GetSpeed(AttackDirection direction, float duration)
    {
        // A 0.6s clip with a 0.3s duration gives speed 2, so the clip ends on time.
        return initDurations[direction] / duration;
    }

    private void PlayShowAnimationName(Weapon weapon, AttackDirection attackDirection, Vector2 movementDirection)
    {
        string name = ShowAnimationNamePrefix + attackDirection.ToString();
        // Layer 0 at normalized time 0 restarts the clip even if it is already playing.
        animator.Play(name, 0, 0f);
    }

    private void Rotate(Vector2 direction, AttackDirection attackDirection)
    {
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        transform.localRotation = Quaternion.AngleAxis(angle + rotationOffset, Vector3.forward);

        if (attackDirection == AttackDirection.Thrust)
        {
            // The direction is not normalized here, so the offset grows with its length.
            transform.localPosition = direction * 0.3f;
        }
        else
        {
            transform.localPosition = direction * positionOffset;
        }
    }

    private void Flip(Vector2 lookingPosition)
    {
        if (lookingPosition.x < 0)
        {
            // Flip toggles rather than sets, so the result depends on the current flip state.
            // ResetReverse clears it.
            image.flipY = !image.flipY;
        }
    }
}
