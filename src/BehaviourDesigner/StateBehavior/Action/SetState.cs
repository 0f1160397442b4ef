/*
 * A behaviour tree action that switches the shared behaviour's state machine to a state chosen by
 * name. The static list of names is rebuilt from the behaviour's keys whenever the node text is
 * drawn.
 */
using BehaviorDesigner.Runtime.ObjectDrawers;
using BehaviorDesigner.Runtime.Tasks;
using System.Collections.Generic;
using UnityEngine;

namespace BehaviourDesigner.StateBehavior.Action
{
    [TaskCategory("_StateBehavior")]
    public class SetState : BehaviorDesigner.Runtime.Tasks.Action
    {
        [SerializeField]
        private SharedStateBehavior currentBehavior;
        
        /// <summary>
        /// Must be a key of the behaviour's States, or the lookup in OnStart fails.
        /// </summary>
        [SerializeField, ListToDropdown(typeof(SetState), nameof(states))]
        public string selectedState = "Coming";
        
        /// <summary>
        /// Static, so every SetState node shares one list. The most recently drawn node decides its
        /// contents.
        /// </summary>
        public static List<string> states = new List<string>();
        
        public override void OnStart()
        {
            var state = currentBehavior.Value.States[selectedState];
            currentBehavior.Value.StateMachine.SetState(state);

            base.OnStart();
        }

        public override string OnDrawNodeText()
        {
            if (currentBehavior == null || currentBehavior.Value == null)
                return base.OnDrawNodeText();

            // A new list is built on each draw, so names removed from the behaviour disappear.
            states?.Clear();
            states = new List<string>();
            
            foreach (var key in currentBehavior.Value.Keys)
            {
                states.Add(key);
            }

            return base.OnDrawNodeText();
        }
    }
}
