/*
 * Moves this transform to a local offset chosen from a direction table, using the entry
 * MyVector.GetNearestVector picks for the target direction each frame. A change of offset starts a
 * coroutine that slides there over transitionDuration and asks the player's arms to switch. On
 * enable it snaps to the offset with no slide.
 */
using System.Collections;
using System.Linq;
using Player;
using UnityEngine;

public class DirectionalPositioning : DirectionalTransform
{
    [SerializeField] private float transitionDuration = 0.2f;

    /// <summary>
    /// The 0.01 x components split straight up and straight down into a right-leaning and a
    /// left-leaning entry, so each can carry its own offset. Offsets stay zero unless they are set
    /// in the inspector.
    /// </summary>
    [SerializeField] private DirectionPosition[] directionPositions =
    {
        new DirectionPosition(new Vector2(0.01f, 1), Vector2.zero),
        new DirectionPosition(new Vector2(1f, 1f), Vector2.zero),
        new DirectionPosition(new Vector2(1, 0), Vector2.zero),
        new DirectionPosition(new Vector2(1f, -1f), Vector2.zero),
        new DirectionPosition(new Vector2(0.01f, -1), Vector2.zero),
        new DirectionPosition(new Vector2(-0.01f, -1), Vector2.zero),
        new DirectionPosition(new Vector2(-1f, -1f), Vector2.zero),
        new DirectionPosition(new Vector2(-1f, 0), Vector2.zero),
        new DirectionPosition(new Vector2(-1f, 1f), Vector2.zero),
        new DirectionPosition(new Vector2(-0.01f, 1), Vector2.zero)
    };

    private Coroutine replaceCoroutine;

    private Vector2 previousPosition;

    protected override void Change(Vector2 movementDirection)
    {
        // Change runs every frame, so near-zero directions (squared length at most 1e-15) are
        // ignored and the last offset is kept.
        if (movementDirection.sqrMagnitude > 0.000000000000001f) Replace(movementDirection);
    }

    private void OnEnable()
    {
        var currentDirection = MyVector.GetNearestVector(targetManager.Direction.Value,
            directionPositions.Select(x => x.movementDirection).ToArray());
        // FirstOrDefault yields a zero offset if no entry equals the chosen vector.
        // previousPosition is not updated here, so the next Replace may run a transition, and
        // switch arms, toward the offset the transform already holds.
        transform.localPosition = directionPositions.FirstOrDefault(x => x.movementDirection == currentDirection)
            .position;
    }

    private void Replace(Vector2 movementDirection)
    {
        // Unity cannot start a coroutine on an inactive object, hence the hierarchy check.
        if (directionPositions.Length == 0 || !gameObject.activeInHierarchy) return;

        var currentDirection = MyVector.GetNearestVector(movementDirection,
            directionPositions.Select(x => x.movementDirection).ToArray());
        var newPosition = directionPositions.FirstOrDefault(x => x.movementDirection == currentDirection).position;

        // Only a new offset restarts the slide. Frames that map to the same table entry do
        // nothing.
        if (newPosition == previousPosition) return;
        previousPosition = newPosition;

        // The running slide is stopped and the new one starts from wherever the transform is, so
        // direction changes blend mid-way.
        if (replaceCoroutine != null) StopCoroutine(replaceCoroutine);
        replaceCoroutine = StartCoroutine(ReplaceRoutine(newPosition));
    }

    private IEnumerator ReplaceRoutine(Vector2 newPosition)
    {
        float timeElapsed = 0;
        Vector2 startPosition = transform.localPosition;
        player.PlayerArms.SwitchArms(new PlayerArms.SwitchArmsData(transitionDuration, false, false));
        while (timeElapsed < transitionDuration)
        {
            transform.localPosition =
                Vector2.Lerp(startPosition, newPosition, timeElapsed / transitionDuration);
            timeElapsed += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        // The loop ends with a lerp factor below 1, so the final step snaps exactly onto the
        // target.
        transform.localPosition = newPosition;
    }
}
