/*
 * Points this transform toward the target direction on every enabled frame and on enable, placing
 * it pointerDistance along that direction from its parent's origin.
 */
using Managers.Target;
using UniRx;
using UnityEngine;
using Zenject;

public class LookingDirectionView : MonoBehaviour
{
    [SerializeField] protected float pointerDistance = 0.3f;

    [SerializeField] private bool needScaleY;

    [SerializeField] private float angleFix = 45f;

    [Inject] private TargetManager targetManager;

    private void Start()
    {
        Observable.EveryUpdate()
            .WithLatestFrom(targetManager.Direction, (_, vector2) => vector2)
            .Where(_ => enabled)
            .Subscribe(Rotate).AddTo(this);
    }

    protected virtual void OnEnable()
    {
        Rotate(targetManager.Direction.Value);
    }

    protected virtual void Rotate(Vector2 inputPosition)
    {
        // Atan2 gives degrees in [-180, 180]. With the default angleFix, a direction of (0, 1)
        // gives 90 and a 135-degree rotation, and a length-1 direction places the transform at (0,
        // 0.3).
        var angle = Mathf.Atan2(inputPosition.y, inputPosition.x) * Mathf.Rad2Deg;
        transform.localRotation = Quaternion.AngleAxis(angle + angleFix, Vector3.forward);

        transform.localPosition = inputPosition * pointerDistance;

        // When needScaleY is set, left-pointing angles such as 180 flip y to -1 so the mirrored
        // object stays upright.
        if (needScaleY) transform.localScale = new Vector3(1, angle is >= -90 and <= 90 ? 1 : -1, 1);
    }
}
