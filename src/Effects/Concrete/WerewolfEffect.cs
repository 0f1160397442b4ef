/*
 * Boosts a target's speed, damage and defence and tints its sprites while active. The constructor
 * turns each bonus into a multiplier of 1 plus the bonus. OnEnter adds the three modifiers to the
 * target's stats and appends a private copy of the tint material to every sprite renderer. OnExit
 * removes the modifiers and strips that copy again.
 */
using Communicate;
using Effects.Base;
using Managers;
using Models;
using UnityEngine;
using System;
using System.Linq;
using Extensions;
using UniRx;

namespace Effects.Concrete {
    public class WerewolfEffect : Effect {
        private StatsManager statsManager;
        private ModifiableValueData speed;
        private ModifiableValueData damage;
        private ModifiableValueData defence;
        private ResourcesManager resourcesManager;
        private SpriteRenderer spriteRenderer;
        private StateBehaviour stateBehaviour;
        private Material addColorMaterial; 

        public WerewolfEffect(Data baseData, float speed, float damage, float defence, 
                ICommunicate owner, ResourcesManager resourcesManager) : base(baseData, owner) {
            // A bonus of 0.3 gives ×1.3, and a negative bonus such as −0.2 gives ×0.8.
            this.speed = new ModifiableValueData(GetType(), 1 + speed, ModifiableValueData.ModifierType.Multiply);
            this.damage = new ModifiableValueData(GetType(), 1 + damage, ModifiableValueData.ModifierType.Multiply);
            this.defence = new ModifiableValueData(GetType(), 1 + defence, ModifiableValueData.ModifierType.Multiply);
            this.resourcesManager = resourcesManager; 
        }

        public override void OnEnter(ICommunicate target) {
            stateBehaviour = ((IDamagable)target).GameObject.GetComponent<StateBehaviour>();
            statsManager = stateBehaviour.StatsManager;
            spriteRenderer = stateBehaviour.SpriteRenderer;
            statsManager.Speed.AddModifier(speed);
            statsManager.Damage.AddModifier(damage);
            statsManager.Defence.AddModifier(defence);
            resourcesManager.Materials.TryGetValue("AddColor", out Material addColor);        
            // Each effect gets its own instance, so its color can be set without changing the
            // shared resource. The instance is named after this effect's hash code so that OnExit
            // can remove exactly this copy.
            addColorMaterial = UnityEngine.Object.Instantiate(addColor);
            addColorMaterial.name = GetHashCode().ToString();
            // The channels are written as 0–255 values and divided by 255 below, giving full red
            // at about 0.24 alpha (60 / 255).
            Color color = new Color(255,0,0,60);
            addColorMaterial.color = new Color(color.r / 255, color.g / 255, color.b / 255, color.a / 255);
            stateBehaviour.SpriteRenderers.ForEach(x => x.materials = x.materials.Append(addColorMaterial).ToArray());
        }

        public override void OnExit() {
            statsManager.Speed.DeleteModifier(speed);
            statsManager.Damage.DeleteModifier(damage);
            statsManager.Defence.DeleteModifier(defence);
            // The modifiers are always removed, but material cleanup skips a missing state
            // behaviour, a missing main renderer or a null renderer in the list.
            if(stateBehaviour != null) {
                if(stateBehaviour.SpriteRenderer != null){
                    stateBehaviour.SpriteRenderers.ForEach(x => {
                        if(x != null)
                            x.materials = x.materials.Where(material => material.name.Contains(GetHashCode().ToString()) == false).ToArray();
                    }); 
                }
            }
        }

        public class Data : Effect.Data {
            public Data(string type, int level, float lifeTime, float startValue, float incrementValue) : base(type, level, lifeTime, startValue, incrementValue) { }
            public Data() { }
        }
    }
}
