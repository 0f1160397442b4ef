/*
 * Spawns a damage field at this object's position using the shared currentStep value, then
 * advances currentStep by step so the next start uses the following value.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviourDesigner.StateBehavior.Action;
using Managers;
using UnityEngine;
using Zenject;

namespace BehaviourDesigner.StateBehavior.Action
{
    [TaskCategory("_Actors/FinalBoss")]
    public class SpawnDamageFieldsFinalBoss : global::BehaviorDesigner.Runtime.Tasks.Action
    {
        private FinalBossDamageFields.Pool pool;
        private PlayersManager playersManager;
        [SerializeField]
        private SharedStateBehavior currentBehavior;
        [SerializeField]
        private SharedContainer currentDiContainer;
        [SerializeField]
        private SharedFloat currentStep;
        [SerializeField]
        private SharedFloat step;
        public override void OnAwake()
        {
            pool = currentDiContainer.Value.Resolve<FinalBossDamageFields.Pool>();
        }

        public override void OnStart()
        {
            pool.Spawn(transform.position, currentStep.Value, transform);
            // Example: currentStep 0 and step 15 give spawns with 0, 15 and 30 on successive
            // starts; the advance comes after the spawn, so the first spawn uses the starting
            // value.
            currentStep.SetValue(currentStep.Value + step.Value);
        }

    }
}
