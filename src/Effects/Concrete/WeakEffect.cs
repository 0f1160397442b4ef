/*
 * Lowers a target's defence by a flat amount while the effect is active. The constructor builds a
 * Sum modifier of minus StartValue (StartValue 4 gives −4). OnEnter attaches the modifier to the
 * target's Defence stat and OnExit detaches it.
 */
using System;
using Communicate;
using Effects.Base;
using Custom;
using Managers;
using Models;
using UniRx;
using UnityEngine;

namespace Effects.Concrete {
    public class WeakEffect : Effect {
        private IDisposable trigger;
        private ResourcesManager resourcesManager;
        private ModifiableValueData defenceModifier;
        private PlayersManager playersManager;
        private StatsManager targetStatsManager;

        public WeakEffect(Data baseData, ICommunicate owner, ResourcesManager resourcesManager, PlayersManager playersManager) : base(baseData, owner) {
            this.resourcesManager = resourcesManager;
            this.playersManager = playersManager;
            defenceModifier = new ModifiableValueData(GetType(), -baseData.StartValue, ModifiableValueData.ModifierType.Sum);
        }

        public override void OnEnter(ICommunicate target) {
            targetStatsManager = ((IDamagable)target).GameObject.GetComponent<StateBehaviour>().StatsManager;
            targetStatsManager.Defence.AddModifier(defenceModifier);
        }

        public override void OnExit() {
            // The null-conditional call lets OnExit run even if OnEnter never set the stats
            // manager.
            targetStatsManager?.Defence.DeleteModifier(defenceModifier);
            trigger?.Dispose();
        }
        
        public class Data : Effect.Data {

        }
    }
}
