/*
 * Pooled carrier that shows the one child sphere whose configured type matches the spawned effect,
 * then hides that sphere after five seconds. Despawning cancels the pending timer and hides every
 * sphere.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Custom;
using Effects.Base;
using Sirenix.OdinInspector;
using TypeReferences;
using UniRx;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

namespace Effects
{
    public class EffectSpark : MonoBehaviour, IPoolable<Vector2,Transform, ExtendableEffect>
    {
        [Serializable]
        private class Setting
        {
            [Inherits(typeof(ExtendableEffect))] public TypeReference EffectType;
            public EffectSphere EffectSphere;
        }
        
        /// <summary>
        /// Each entry pairs an ExtendableEffect subtype with a child sphere. Lookup compares exact
        /// runtime types, so a subclass needs its own entry.
        /// </summary>
        [SerializeField] private List<Setting> particleSystems;

        private const float LifeTime = 5f;

        public EffectSphere AssignedSphere { get; private set; }
        public CompositeDisposable Disposable { get; } = new CompositeDisposable();

        public void OnDespawned()
        {
            Disposable?.Clear();
            particleSystems.ForEach(x => x.EffectSphere.gameObject.SetActive(false));
        }

        public void OnSpawned(Vector2 position, Transform parent, ExtendableEffect effect)
        {
            transform.position = position;
            transform.parent = parent;
            // First throws if no entry's type equals the effect's runtime type.
            AssignedSphere = particleSystems.First(x => x.EffectType.Type == effect.GetType()).EffectSphere;
            AssignedSphere.gameObject.SetActive(true);
            AssignedSphere.Rigidbody.velocity = Vector2.zero;
            AssignedSphere.Init(position, effect);
            // The timer goes into Disposable so that OnDespawned can cancel it before a reused
            // spark fires it.
            Observable.Timer(TimeSpan.FromSeconds(LifeTime)).First().Subscribe(_ => { AssignedSphere.gameObject.SetActive(false); }).AddTo(Disposable);
        }

        public class Pool : MyMonoPool<Vector2, Transform, ExtendableEffect, EffectSpark>
        {
        }
    }
}
