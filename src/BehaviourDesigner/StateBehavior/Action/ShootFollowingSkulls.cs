/*
 * Fires one following skull each time the task starts, from the spawnPosition transform, with the
 * player's transform handed to the pool, and raises the shared shootedCount. The pool and player
 * manager come from the DI container in OnAwake.
 */
using Actors.Enemies.Bosses;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviourDesigner.StateBehavior.Action;
using Managers;
using Models;
using UnityEngine;
using Zenject;

namespace BehaviourDesigner.StateBehavior.Action
{
    [TaskCategory("_Actors/FinalBoss")]
    public class ShootFollowingSkulls : global::BehaviorDesigner.Runtime.Tasks.Action
    {

        [SerializeField]
        private SharedInt shootedCount;
        
        private FollowingSkull.Pool pool;
        private PlayersManager playersManager;
        
        [SerializeField]
        private SharedStateBehavior currentBehavior;
        [SerializeField]
        private SharedContainer currentDiContainer;
        [SerializeField]
        private SharedTransform spawnPosition;


        public override void OnAwake()
        {
            pool = currentDiContainer.Value.Resolve<FollowingSkull.Pool>();
            playersManager = currentDiContainer.Value.Resolve<PlayersManager>();
        }

        public override void OnStart()
        {
            // The shared counter goes up once per start, before the spawn, so any task reading
            // this variable sees one more shot.
            shootedCount.Value++;
            // Passes the player's transform itself rather than its position, together with this
            // task's gameObject.
            pool.Spawn(spawnPosition.Value.position, playersManager.Player.transform, gameObject);
        }

    }
}
