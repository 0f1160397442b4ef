/*
 * Deals a delayed bonus hit to a target that currently carries a ShieldEffect. The damage template
 * is built once at construction from the base value and the owner's position. OnEnter scales it by
 * the coefficient and, if the target has a shield, starts a coroutine on the target's
 * StateBehaviour that applies the hit 0.3 seconds later.
 */
using Communicate;
using Custom;
using Effects.Base;
using Lean.Localization;
using System;
using System.Collections;
using UnityEngine;

namespace Effects.Concrete {
    public class ShieldBreakerEffect : Effect {
        private StateBehaviour stateBehaviour;
        private DamageData shieldBreakDamageData;

        public ShieldBreakerEffect(ShieldBreakerEffect.Data baseData, ICommunicate owner) : base(baseData, owner) {
            // The hit position is read from the owner when the effect is constructed, not when it
            // is applied.
            shieldBreakDamageData = new DamageData(BaseData.Value, 0f, 0f, 
                ColorStorage.Effects.Eletricity.Ui, (((IDamagable)owner).GameObject.transform.position), 
                true);
        }

        private string GetText(string text) => LeanLocalization.GetTranslationText(text);
        public override void OnEnter(ICommunicate target) {
            stateBehaviour = ((IDamagable)target).GameObject.GetComponent<StateBehaviour>();
            DamageData damageDataClone = shieldBreakDamageData;
            damageDataClone.Value *= BaseData.Coefficient;
            // A target without an active ShieldEffect takes no damage from this effect.
            if(!stateBehaviour.EffectManager.Contains(typeof(ShieldEffect)))
                return;
            stateBehaviour.StartCoroutine(TakeDamage(damageDataClone));
        }

        private IEnumerator TakeDamage(DamageData data) {
            yield return new WaitForSeconds(0.3f);
            stateBehaviour.StatsManager.ReduceHealth(data);
        }

        public class Data : Effect.Data {
            public Data() { }
        }
    }
}
