/*
 * Compares the IsPerforming flag of the state named selectedState with the isPerforming field and
 * succeeds when they match. With isPerforming false, the task succeeds while that state is not
 * performing. Drawing the node refills the static states list that feeds the dropdown.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.ObjectDrawers;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using TaskStatus = BehaviorDesigner.Runtime.Tasks.TaskStatus;


namespace BehaviourDesigner.StateBehavior.Conditional
{
    [TaskCategory("_StateBehavior")]
    public class IsStatePerforming : BehaviorDesigner.Runtime.Tasks.Conditional
    {
        [SerializeField] private bool isPerforming;
        [SerializeField] private SharedStateBehavior currentBehavior;

        [SerializeField] [ListToDropdown(typeof(BehaviourDesigner.StateBehavior.Action.SetState), nameof(states))] 
        public string selectedState = "Coming";

        public static List<string> states = new List<string>();
        
        public override TaskStatus OnUpdate()
        {
            // The state is looked up by name on each update, so selectedState must be one of the
            // behaviour's state keys.
            if (currentBehavior.Value.States[selectedState].IsPerforming != isPerforming)
            {
                return TaskStatus.Failure;
            }

            return TaskStatus.Success;
        }

        public override string OnDrawNodeText()
        {
            if (currentBehavior.Value == null)
            {
                return base.OnDrawNodeText();
            }

            // The list is static and shared by every instance, so it reflects the node drawn last.
            states?.Clear();
            states = new List<string>();

            foreach (string stateName in currentBehavior.Value.States.Keys)
            {
                states.Add(stateName);
            }
            return base.OnDrawNodeText();
        }
    }
}
