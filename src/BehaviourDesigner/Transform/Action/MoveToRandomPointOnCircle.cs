/*
 * Tweens this object to a random point on a circle of Radius around StartPosition over MoveTime
 * seconds.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using DG.Tweening;
using UnityEngine;

namespace BehaviourDesigner.Transform.Action
{
    [TaskCategory("_Transform")]
    public class MoveToRandomPointOnCircle : BehaviorDesigner.Runtime.Tasks.Action
    {
        public float Radius = 5f;
        public SharedFloat MoveTime;
        public Vector2 StartPosition;
        private Sequence move;

        public override void OnStart()
        {
            // Normalizing puts the point on the rim, so Radius 5 lands exactly 5 units from
            // StartPosition.
            Vector2 randomPoint = Random.insideUnitCircle.normalized * Radius;

            // A new start kills the previous sequence so that two moves never run at once.
            move?.Kill();

            move = DOTween.Sequence()
                .Append(transform.DOMove(StartPosition + randomPoint, MoveTime.Value)
                    .SetEase(Ease.InOutSine));
        }
    }
}
