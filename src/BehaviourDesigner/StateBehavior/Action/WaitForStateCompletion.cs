/*
 * A behaviour tree action that stays running while the named state is performing. The list of
 * state names is refreshed from the behaviour when the node text is drawn.
 */
using BehaviorDesigner.Runtime.ObjectDrawers;
using BehaviorDesigner.Runtime.Tasks;
using System.Collections.Generic;
using UnityEngine;

namespace BehaviourDesigner.StateBehavior.Action
{
    [TaskCategory("_StateBehavior")]
    public class WaitForStateCompletion : BehaviorDesigner.Runtime.Tasks.Action
    {
        [SerializeField]
        private SharedStateBehavior currentBehavior;

        [SerializeField, ListToDropdown(typeof(SetState), nameof(states))]
        public string selectedState = "none";
        
        public static List<string> states = new List<string>();
        
        public override TaskStatus OnUpdate()
        {
            var state = currentBehavior.Value.States[selectedState];

            // Succeeds on the first tick the state is not performing. That includes a state that
            // has not started yet.
            return state.IsPerforming? TaskStatus.Running : TaskStatus.Success;
        }

        public override string OnDrawNodeText()
        {
            if (currentBehavior == null || currentBehavior.Value == null)
                return base.OnDrawNodeText();

            // Rebuilt from States.Keys on every draw of this node type.
            states?.Clear();
            states = new List<string>();

            foreach (var key in currentBehavior.Value.States.Keys)
            {
                states.Add(key);
            }

            return base.OnDrawNodeText();
        }
    }
}
