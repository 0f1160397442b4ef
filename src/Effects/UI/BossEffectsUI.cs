/*
 * Builds the same rebuild-on-count-change icon row as the actor version, but bound to an injected
 * EffectManager, with no perks and no death handling. WerewolfEffect is hidden in addition to the
 * configured exclusions. Every shown effect goes through Init, so each needs a matching rune
 * setting.
 */
using System.Collections.Generic;
using System.Linq;
using Effects.Base;
using Managers;
using TypeReferences;
using UniRx;
using UnityEngine;
using Zenject;

namespace Effects.UI
{
    public class BossEffectsUI : MonoBehaviour
    {
        [SerializeField]
        [Inherits(typeof(Effect))]
        private List<TypeReference> excludedEffects = new List<TypeReference>();
        [SerializeField]
        private Transform spawnContainer;

        private List<ActorEffectUIElement> elements = new List<ActorEffectUIElement>();
        ActorEffectUIElement.Pool elementPool;
        private EffectManager effectManager;

        [Inject]
        private void Init(ActorEffectUIElement.Pool pool, EffectManager effectManager)
        {
            elementPool = pool;
            this.effectManager = effectManager;
        }
        private void Start()
        {
            effectManager.EffectDict.ObserveCountChanged().Subscribe(_ =>
           {
               RefreshElements();
           }).AddTo(this);
        }
        private void RefreshElements()
        {
            // Every refresh despawns all elements and spawns one per remaining effect, so icon
            // order follows the dictionary's enumeration.
            elements.ForEach(x => elementPool.Despawn(x));
            elements?.Clear();
            foreach (KeyValuePair<string, Effect> item in effectManager.EffectDict)
            {
                if (!excludedEffects.Select(x => x.Type).Contains(item.Value.GetType()) && item.Value != null && item.Value.GetType() != typeof(Effects.Concrete.WerewolfEffect))
                {
                    var element = elementPool.Spawn(spawnContainer);
                    element.Init(item.Value);
                    elements.Add(element);
                }
            }
        }
    }
}
