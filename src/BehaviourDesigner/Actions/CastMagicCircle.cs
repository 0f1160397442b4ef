/*
 * Spawns a pooled magic circle at the enemy's current target and either hands it off at once or
 * detonates it later on a timer. OnAwake caches the enemy behaviour and resolves the pool from the
 * shared container, so both shared variables must be filled before the tree wakes.
 */
using System;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UniRx;
using UnityEngine;

namespace BehaviourDesigner.Actions
{
    [TaskCategory("_Actors/Magician")]
    public class CastMagicCircle : BehaviorDesigner.Runtime.Tasks.Action
    {
        [SerializeField] private SharedStateBehavior stateBehavior;
        [SerializeField] private SharedContainer diContainer;
        /// <summary>
        /// A negative value selects the untimed spawn. Zero or more selects a spawn followed by a
        /// delayed Explode.
        /// </summary>
        [SerializeField] private SharedFloat explosionTime = -1;
        
        private EnemyStateBehaviour enemyStateBehaviour;
        private MagicCircle.Pool projectilePool;

        public override void OnAwake()
        {
            // The cast throws if the shared behaviour is not an EnemyStateBehaviour.
            enemyStateBehaviour = (EnemyStateBehaviour) stateBehavior.Value;
            projectilePool = diContainer.Value.Resolve<MagicCircle.Pool>();
        }

        public override void OnStart()
        {
            if (explosionTime.Value < 0)
            {
                projectilePool.Spawn(enemyStateBehaviour.Target.Value.position, false, true);
                return;
            }
            
            var circle = projectilePool.Spawn(enemyStateBehaviour.Target.Value.position, false, false);
            
            // With explosionTime 2, Explode runs two seconds after OnStart. OnStart itself returns
            // at once, and the timer fires later.
            Observable
                .Timer(TimeSpan.FromSeconds((double) explosionTime.Value))
                .First()
                .Subscribe(_ => circle.Explode()
                );
                
        }
    }
}
