/*
 * Carries one trigger event into ModifierSlot.Apply. Owner is passed to the effect factory, and
 * Target is where the resulting effect is delivered.
 */
using UnityEngine;

namespace Modifiers
{
    public struct ModifierTriggerData
    {
        public GameObject Target;
        public Communicate.ICommunicate Owner;
        public DamageResponseData DamageResponseData;

        public ModifierTriggerData(GameObject target, Communicate.ICommunicate owner, DamageResponseData damageResponseData)
        {
            Target = target;
            Owner = owner;
            DamageResponseData = damageResponseData;
        }
    }
}
