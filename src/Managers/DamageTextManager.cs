/*
 * Spawns pooled floating text whenever the injected stats report a health reduction that was
 * damage or a dodge, placed at the owning behaviour's transform. Zenject calls Initialize as an
 * IInitializable to set up the subscription, and Dispose ends it.
 */
using System;
using UniRx;
using UnityEngine;
using Zenject;

namespace Managers {
    public class DamageTextManager : IDisposable, IInitializable {
        protected static readonly string MissKey = "UI/World/Miss";

        protected CompositeDisposable disposable;
        protected DamageText.Pool textPool;

        protected StatsManager statsManager;
        protected Transform transform;

        public DamageTextManager(StatsManager statsManager, StateBehaviour stateBehaviour, DamageText.Pool pool) {
            disposable = new CompositeDisposable();

            textPool = pool;

            this.statsManager = statsManager;
            if (stateBehaviour != null) {
                transform = stateBehaviour.transform;
            }
        }

        public virtual void Initialize() {
            statsManager.OnReduceHealth
                .Where(data => data.IsDamaged || data.IsDodged)
                .Subscribe(data => { ShowText(data, transform); })
                .AddTo(disposable);
        }

        protected void ShowText(DamageResponseData damageData, Transform transform) {
            // The text drifts along the direction from the attack origin toward the target. A zero
            // origin is replaced by a random point within one unit of the world origin.
            Vector3 position = damageData.RawData.AttackPosition == Vector2.zero
                ? UnityEngine.Random.insideUnitCircle.ToVector3()
                : damageData.RawData.AttackPosition.ToVector3();

            // Dodges show the localized miss text; damage is truncated to int, so 12.9 shows as
            // "12".
            string text = damageData.IsDodged
                ? Architecture.LocalizationManager.GetText(MissKey)
                : ((int)damageData.DamageAmount).ToString();

            DamageText damageText = textPool.Spawn(new DamageText.Settings(
                transform.position.ResetZAxis(), text,
                (transform.position.ResetZAxis() - position).normalized,
                damageData.RawData.Color, damageData.IsCritical));

            damageText.transform.position = transform.position.ResetZAxis();
        }

        public void Dispose() {
            disposable?.Dispose();
        }
    }
}
