/*
 * Despawns every live object in the final boss's four pools, in order: damage areas, damage
 * fields, following skulls and shotgun bullets. The pools are resolved once in OnAwake from the
 * shared container, which must be set before the tree wakes.
 */
using System;
using System.Linq;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using Zenject;

namespace BehaviourDesigner.StateBehavior.Action
{
    [TaskCategory("_Actors/FinalBoss")]
    public class ClearAllPoolsFinalBoss : BehaviorDesigner.Runtime.Tasks.Action
    {
        [SerializeField] private SharedContainer currentDiContainer;

        private FinalBossDamageFields.Pool fieldsPool;
        private FinalBossDamageArea.Pool areasPool;
        private FollowingSkull.Pool skullsPool;
        private ShotGunBullet.Pool bulletsPool;
        
        public override void OnAwake()
        {
            areasPool = currentDiContainer.Value.Resolve<FinalBossDamageArea.Pool>();
            fieldsPool = currentDiContainer.Value.Resolve<FinalBossDamageFields.Pool>();
            skullsPool = currentDiContainer.Value.Resolve<FollowingSkull.Pool>();
            bulletsPool = currentDiContainer.Value.Resolve<ShotGunBullet.Pool>();
        }

        public override void OnStart()
        {
            // The collection is copied to a fresh array on each pass and walked from its last
            // index down. Each index therefore refers to the collection as it stands after earlier
            // despawns, and if Despawn removes an entry, the lower indices stay valid. Each
            // entry's Key is the object handed to Despawn.
            for (int i = areasPool.Disposables.ToArray().Length - 1; i >= 0; i--)
            {
                areasPool.Despawn(areasPool.Disposables.ToArray()[i].Key);
            }
            
            for (int i = fieldsPool.Disposables.ToArray().Length - 1; i >= 0; i--)
            {
                fieldsPool.Despawn(fieldsPool.Disposables.ToArray()[i].Key);
            }
            
            for (int i = skullsPool.Disposables.ToArray().Length - 1; i >= 0; i--)
            {
                skullsPool.Despawn(skullsPool.Disposables.ToArray()[i].Key);
            }
            
            for (int i = bulletsPool.Disposables.ToArray().Length - 1; i >= 0; i--)
            {
                bulletsPool.Despawn(bulletsPool.Disposables.ToArray()[i].Key);
            }
        }
    }
}
