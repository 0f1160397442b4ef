/*
 * Shows a status visual on the target and ends the effect on the first hit. OnEnter spawns the
 * visual at the target's "Status Point" child, and a trigger subscription destroys it and requests
 * removal when a collider named "Attack Point" enters. Otherwise the visual destroys itself after
 * LifeTime, and OnExit disposes the trigger subscription.
 */
using System;
using Communicate;
using Effects.Base;
using Managers;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace Effects.Concrete
{

    public class CritEffect : Effect
    {
        public new class Data : Effect.Data { }

        private IDisposable trigger;
        ResourcesManager resourcesManager;
        public CritEffect(Data baseData, ICommunicate owner, ResourcesManager resourcesManager) : base(baseData, owner)
        {
            base.Owner = owner;
            this.resourcesManager = resourcesManager;
        }

        public override void OnEnter(ICommunicate target)
        {
            base.OnEnter(target);
            resourcesManager.Effects.TryGetValue(BaseData.Type, out GameObject status);
            if (status != null)
            {
                // Requires the target to have a child named "Status Point"; the instance is
                // parented to the target so it moves with it.
                Vector3 pos = target.GameObject.transform.Find("Status Point").position;
                var instance = UnityEngine.Object.Instantiate(status, pos,
               Quaternion.identity, target.GameObject.transform);

                trigger = target.GameObject.OnTriggerEnter2DAsObservable().Where((x) => x.name == "Attack Point").Subscribe(_ =>
                {
                    UnityEngine.Object.Destroy(instance);
                    RemoveNow?.Invoke(BaseData.Type);
                });
                UnityEngine.Object.Destroy(instance, BaseData.LifeTime);
            }
        }

        public override void OnExit()
        {
            trigger?.Dispose();
        }

    }
}
