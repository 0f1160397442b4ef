/*
 * Spawns magic circles at the player's position each time the task starts. The pool and the player
 * manager are resolved from the DI container in OnAwake.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Managers;
using UnityEngine;
using Zenject;

namespace BehaviourDesigner.StateBehavior.Action
{
    [TaskCategory("_Actors/Lykho")]
    public class SpawnMagicCircles : global::BehaviorDesigner.Runtime.Tasks.Action
    {
               
        private LykhoMagicCircles.Pool pool;
        private PlayersManager playersManager;

        [SerializeField]
        private SharedStateBehavior currentBehavior;
        [SerializeField]
        private SharedContainer currentDiContainer;


        public override void OnAwake()
        {
            pool = currentDiContainer.Value.Resolve<LykhoMagicCircles.Pool>();
            playersManager = currentDiContainer.Value.Resolve<PlayersManager>();
        }

        public override void OnStart()
        {
            // The position handed to the pool is a snapshot taken at the moment the task starts.
            var player = playersManager.Player;
            pool.Spawn(player.transform.position);
        }
    }
}
