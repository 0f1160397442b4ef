/*
 * Deals one hit to a target as soon as the effect is entered. The damage record is built once in
 * the constructor from the base value at the owner's position. On each enter it is scaled by
 * BaseData.Coefficient and passed to the target's StateBehaviour.
 */
using Communicate;
using Effects.Base;
using Models;
using UnityEngine;

namespace Effects.Concrete
{
    public class DamageEffect : Effect
    {
        private StateBehaviour stateBehaviour;
        private bool changeState;
        private DamageData damageData;
        
        public ModifierStateKeyStorage[] PossibleModifiers => new[] 
        {
            ModifierStateKeyStorage.Parry, ModifierStateKeyStorage.Dash, 
            ModifierStateKeyStorage.Dash2,
        };
        public DamageEffect(Data baseData, ICommunicate owner)
            : base(baseData, owner)
        {
            damageData = new DamageData(BaseData.Value, 0, 0, ColorStorage.Effects.White, owner.GameObject.transform.position, 
                source: DamageSource.None);
        }

        public override void OnEnter(ICommunicate target)
        {
            stateBehaviour = target.GameObject.GetComponent<StateBehaviour>();
            var effectedDamageData = damageData;
            // For example, a value of 10 with Coefficient 1.5 deals 15. A cut-sound state change
            // follows only if the hit registered and changeState is set.
            effectedDamageData.Value *= BaseData.Coefficient;
            if (!stateBehaviour.DealDamage(effectedDamageData).IsDamaged) return;
            if (changeState)
                stateBehaviour.StateManager.Damage(new FmodAudioData("SFX/Cut", target.GameObject.transform), 0.2f);
        }
        
        public class Data : Base.Effect.Data
        {
        }

    }

}
