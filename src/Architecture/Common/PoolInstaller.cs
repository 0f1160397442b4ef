/*
 * Registers Zenject memory pools for a list of prefab components and, if a prefab is set, a pooled
 * factory for arrow particles. For each listed component it looks for a nested type that
 * implements IMemoryPool, then calls the generic BindPool through reflection. The call is closed
 * over the component's runtime type and that pool type. The same pool lookup runs in editor
 * validation, where a listed component without a pool is replaced by a sibling component that has
 * one, or is removed with an error.
 */
using Custom;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;
using System;
using System.Reflection;
using Projectiles;

namespace Architecture.Common {
    public class PoolInstaller : MonoInstaller<PoolInstaller> {
        [SerializeField]
        private ArrowParticles arrowParticlePrefab;
        [SerializeField]
        private int initialSize = 5;
        [SerializeField]
        private List<MonoBehaviour> poolableObjects;

        public override void InstallBindings() {
            // GetMethod with only a name searches public methods, so BindPool has to stay public
            // for this lookup to find it.
            var bindingMethod = GetType().GetMethod(nameof(BindPool));

            foreach (MonoBehaviour monoBehaviour in poolableObjects) {
                FindPoolAndBind(bindingMethod, monoBehaviour);
            }

            // The arrow particle factory takes a Projectile argument and pre-creates 3 instances,
            // not initialSize.
            if (arrowParticlePrefab != null) {
                Container.BindFactory<Projectile, ArrowParticles, ArrowParticles.Factory>()
                    .FromMonoPoolableMemoryPool(x => x
                        .WithInitialSize(3)
                        .FromComponentInNewPrefab(arrowParticlePrefab)
                        .UnderTransformGroup(arrowParticlePrefab.name));
            }
        }

        private void FindPoolAndBind(MethodInfo bindingMethod, MonoBehaviour monoBehaviour) {
            Type poolType = FindPoolIn(monoBehaviour);
            if (poolType == null) {
                throw new NotImplementedException("Prefab: " + monoBehaviour + " doesn't have a pool!");
            }

            // Closes BindPool over the runtime component type and its pool type. If the types
            // break BindPool's constraints, MakeGenericMethod throws ArgumentException here.
            bindingMethod.MakeGenericMethod(monoBehaviour.GetType(), poolType)
                .Invoke(this, new object[] { monoBehaviour });
        }

        public void BindPool<TEnemy, TEnemyPool>(MonoBehaviour gameObject)
            where TEnemy : MonoBehaviour
            where TEnemyPool : IMemoryPool {
            Container.BindMemoryPool<TEnemy, TEnemyPool>()
                .WithInitialSize(initialSize)
                .FromComponentInNewPrefab(gameObject)
                .UnderTransformGroup("Pool: " + gameObject.name);
        }

        private Type FindPoolIn(MonoBehaviour monoBehaviour) {
            // GetNestedTypes without binding flags returns only public nested types, so a private
            // pool class is not found.
            Type[] nestedTypes = monoBehaviour.GetType().GetNestedTypes();
            Type pool = null;
            foreach (Type monoBehaviourType in nestedTypes) {
                // The double negation is true when any implemented interface is IMemoryPool. If
                // several nested types qualify, the last one wins.
                if (!monoBehaviourType.GetInterfaces().All(i => i != typeof(IMemoryPool))) {
                    pool = monoBehaviourType;
                }
            }

            return pool;
        }

        /// <summary>
        /// Stops at the first null entry. After any replacement or removal it returns at once, so
        /// the list is never enumerated after it changes and at most one entry is fixed per pass.
        /// </summary>
        private void OnValidate() {
            foreach (MonoBehaviour monoBehaviour in poolableObjects) {
                if (monoBehaviour == null) {
                    return;
                }

                if (FindPoolIn(monoBehaviour) == null) {
                    MonoBehaviour pooledMonoBehaviour = null;
                    // Checks every MonoBehaviour on the same GameObject. The last one whose type
                    // has a pool is used.
                    var components = monoBehaviour.GetComponents(typeof(MonoBehaviour));
                    foreach (var component in components) {
                        if (FindPoolIn((MonoBehaviour)component) != null) {
                            pooledMonoBehaviour = (MonoBehaviour)component;
                        }
                    }

                    if (pooledMonoBehaviour != null) {
                        poolableObjects.Remove(monoBehaviour);
                        // The replacement is appended, so the entry moves to the end of the list.
                        poolableObjects.Add(pooledMonoBehaviour);

                        return;
                    }

                    Debug.LogError("Prefab: " + monoBehaviour + " doesn't have a pool!");
                    poolableObjects.Remove(monoBehaviour);
                    return;
                }
            }
        }
    }
}
