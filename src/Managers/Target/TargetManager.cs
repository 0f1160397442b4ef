/*
 * Base for aim controllers: subclasses compute the aim and publish it through the reactive Target
 * and Direction properties that observers subscribe to.
 */
using UniRx;
using UnityEngine;

namespace Managers.Target
{
    public abstract class TargetManager
    {
        public readonly TransformReactiveProperty Target = new();
        public readonly Vector2ReactiveProperty Direction = new();

        public abstract void CalculateInputDirection();

        public abstract Vector2 GetRawDirection();
    }
}
