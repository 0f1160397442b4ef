/*
 * Base for components that react to the target direction. After injection, Start feeds the latest
 * TargetManager.Direction value into Change on every frame the component is enabled, until the
 * object is destroyed. UpdateTransform applies the current direction at once.
 */
using System;
using Managers.Target;
using UniRx;
using UnityEngine;
using Zenject;

public abstract class DirectionalTransform : MonoBehaviour
{
    [Inject] protected TargetManager targetManager;

    [Inject] protected PlayerStateBehaviour player;

    protected abstract void Change(Vector2 movementDirection);

    protected virtual void Start()
    {
        // Change fires every frame, not only when the direction changes, so subclasses have to
        // tolerate repeated values.
        Observable.EveryUpdate()
            .WithLatestFrom(targetManager.Direction, (_, vector2) => vector2)
            .Where(_ => enabled)
            .Subscribe(Change).AddTo(this);
    }

    public void UpdateTransform()
    {
        Change(targetManager.Direction.Value);
    }
}

/// <summary>
/// Pairs a direction with a 2D value. DirectionalPositioning uses the value as an offset and
/// DirectionalScaling uses it as a scale.
/// </summary>
[Serializable]
public struct DirectionPosition
{
    public Vector2 movementDirection;
    public Vector2 position;

    public DirectionPosition(Vector2 movementDirection, Vector2 position)
    {
        this.movementDirection = movementDirection;
        this.position = position;
    }
}
