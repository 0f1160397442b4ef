/*
 * Tweens this object to a fixed point, or else to a target's position, over MoveTime seconds.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using DG.Tweening;
using UnityEngine;

namespace BehaviourDesigner.Transform.Action
{
    [TaskCategory("_Transform")]
    public class MoveToTarget : BehaviorDesigner.Runtime.Tasks.Action
    {
        public SharedFloat MoveTime;

        public SharedTransform Target;

        public Vector3 Value;

        public override void OnStart()
        {
            // Vector3.zero counts as unset, so an explicit origin falls back to Target's position.
            var end = Value == Vector3.zero ? Target.Value.position : Value;

            transform.DOMove(end, MoveTime.Value).SetEase(Ease.InOutQuad);
        }
    }
}
