/*
 * Empties four attack pools when the task starts. OnAwake resolves each pool from the shared DI
 * container, so OnStart depends on OnAwake having run first. OnStart despawns every entry the
 * pools list in Disposables, then searches the scene for remaining instances of the four types and
 * despawns those too.
 */
using System.Linq;
using Actors.Enemies.Bosses;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Managers;
using UnityEngine;
using Zenject;

namespace BehaviourDesigner.StateBehavior.Action
{
    [TaskCategory("_Actors/Lykho")]
    public class ClearAllPools : global::BehaviorDesigner.Runtime.Tasks.Action
    {
               
        private LykhoLaserBeam.Pool laserPool;
        private LykhoDamageFields.Pool fieldsPool;
        private LykhoRocket.Pool rocketsPool;
        private LykhoFollowingSphere.Pool spheresPool;
        

        [SerializeField]
        private SharedContainer currentDiContainer;

        public override void OnAwake()
        {
            laserPool = currentDiContainer.Value.Resolve<LykhoLaserBeam.Pool>();
            fieldsPool = currentDiContainer.Value.Resolve<LykhoDamageFields.Pool>();
            rocketsPool = currentDiContainer.Value.Resolve<LykhoRocket.Pool>();
            spheresPool = currentDiContainer.Value.Resolve<LykhoFollowingSphere.Pool>();
        }

        public override void OnStart()
        {
            // Each pass builds a fresh array from Disposables and counts down from the end, so
            // index i stays in range if a despawn removes its own entry; with 3 entries it
            // despawns index 2, then 1, then 0.
            for (int i = laserPool.Disposables.ToArray().Length - 1 ; i >= 0; i-- )
            {
                laserPool.Despawn(laserPool.Disposables.ToArray()[i].Key);
            }
            for (int i = fieldsPool.Disposables.ToArray().Length - 1; i >= 0; i--)
            {
                fieldsPool.Despawn(fieldsPool.Disposables.ToArray()[i].Key);
            }
            for (int i = rocketsPool.Disposables.ToArray().Length - 1; i >= 0; i--)
            {
                rocketsPool.Despawn(rocketsPool.Disposables.ToArray()[i].Key);
            }
            for (int i = spheresPool.Disposables.ToArray().Length - 1; i >= 0; i--)
            {
                spheresPool.Despawn(spheresPool.Disposables.ToArray()[i].Key);
            }
            // A second sweep over live scene objects despawns any instance of these types still
            // present after the pool passes; FindObjectsOfType searches the whole scene on each
            // call.
            Object.FindObjectsOfType<LykhoLaserBeam>().ForEach(x => laserPool.Despawn(x));
            Object.FindObjectsOfType<LykhoDamageFields>().ForEach(x => fieldsPool.Despawn(x));
            Object.FindObjectsOfType<LykhoRocket>().ForEach(x => rocketsPool.Despawn(x));
            Object.FindObjectsOfType<LykhoFollowingSphere>().ForEach(x => spheresPool.Despawn(x));
        }
    }
}
