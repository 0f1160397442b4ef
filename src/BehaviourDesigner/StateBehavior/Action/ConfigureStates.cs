/*
 * Has the shared state behaviour run its ConfigureStates step, then completes with the base
 * Action's status.
 */
using System;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using Zenject;

namespace BehaviourDesigner.StateBehavior.Action
{
    [TaskCategory("_StateBehavior")]
    public class ConfigureStates : global::BehaviorDesigner.Runtime.Tasks.Action
    {
        [SerializeField]
        private SharedStateBehavior currentBehavior;
        /// <summary>
        /// Runs on each update of this node, so ConfigureStates is called again every time the tree
        /// reaches it.
        /// </summary>
        public override TaskStatus OnUpdate()
        {
            currentBehavior.Value.ConfigureStates();
            return base.OnUpdate();
        }
    }
}
