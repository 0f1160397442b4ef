/*
 * Keeps a row of effect and perk icons in step with one actor. A change in the number of effects
 * in the actor's EffectManager, and for the player any perk change, triggers RefreshElements. That
 * call despawns every element and spawns a fresh set. When the actor dies, the elements return to
 * the pool and the component is disabled and hidden, after which refreshes do nothing.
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
    public class ActorEffectsUI : MonoBehaviour
    {
        [SerializeField]
        [Inherits(typeof(Effect))]
        private List<TypeReference> excludedEffects = new();
        [SerializeField]
        private Transform spawnContainer;
        private List<ActorEffectUIElement> elements = new();
        ActorEffectUIElement.Pool elementPool;
        private StateBehaviour stateBehaviour;
        private PlayerStateBehaviour playerStateBehaviour;

        [Inject]
        private void Init(ActorEffectUIElement.Pool pool, StateBehaviour stateBehaviour)
        {
            elementPool = pool;
            this.stateBehaviour = stateBehaviour;
            // Perk handling is used only when the injected actor is the player.
            if (stateBehaviour is PlayerStateBehaviour state)
            {
                playerStateBehaviour = state;
            }
        }

        private void Start()
        {
            // ObserveCountChanged fires only when entries are added, removed or cleared, not when
            // an existing entry is replaced.
            stateBehaviour.EffectManager.EffectDict.ObserveCountChanged().Subscribe(_ =>
            {
                RefreshElements();
            }).AddTo(this);
            if (playerStateBehaviour != null)
            {
                // Covers perks added after Start: each new perk's changes are followed until that
                // same perk is removed.
                playerStateBehaviour.PerkManager.Improvements.ObserveAdd().SelectMany(perk => perk.Value.OnAnyChange.TakeUntil(playerStateBehaviour.PerkManager.Improvements.ObserveRemove().Where(removed => removed.Value == perk.Value))).Subscribe((x) =>
                  {
                      RefreshElements();
                  }).AddTo(this);
                // Perks present at Start get the same change subscription, which ends when they
                // are removed.
                playerStateBehaviour.PerkManager.Improvements.ForEach(perk =>
                {
                    perk.OnAnyChange.TakeUntil(playerStateBehaviour.PerkManager.Improvements.ObserveRemove().Where(removed => removed.Value.Equals(perk)))
                    .Subscribe((x) =>
                    {
                        RefreshElements();
                    }).AddTo(this);
                });
            }
            stateBehaviour.OnDied.Subscribe(_ =>
            {
                elements.ForEach(x => elementPool.Despawn(x));
                elements?.Clear();
                enabled = false;
                gameObject.SetActive(false);
            }).AddTo(this);
        }

        private void OnEnable()
        {

            // Hides the object again if it is re-enabled for an actor whose health is already at
            // or below zero.
            if (!enabled || (stateBehaviour != null && stateBehaviour.StatsManager?.Health?.Value <= 0f))
            {
                gameObject.SetActive(false); return;
            }
        }

        void RefreshElements()
        {
            // The death handler sets this to false, which stops later refreshes.
            if (!enabled)
                return;

            elements.ForEach(x => elementPool.Despawn(x));
            elements?.Clear();
            foreach (KeyValuePair<string, Effect> item in stateBehaviour.EffectManager.EffectDict)
            {
                // Types listed in excludedEffects are skipped. WeakEffect goes through
                // InitNonRuneEffect; all others go through Init.
                if (!excludedEffects.Select(x => x.Type).Contains(item.Value.GetType()) && item.Value != null)
                {

                    var element = elementPool.Spawn(spawnContainer);
                    if (item.Value is Effects.Concrete.WeakEffect)
                    {
                        element.InitNonRuneEffect(item.Value);
                    }
                    else
                    {
                        element.Init(item.Value);
                    }
                    elements.Add(element);
                }
            }
            // Perk icons follow the effect icons and appear only for perks that are currently
            // working.
            if (playerStateBehaviour != null)
            {
                foreach (var perk in playerStateBehaviour.PerkManager.Improvements)
                {
                    if (perk != null)
                    {
                        if (perk.IsWorking)
                        {
                            var element = elementPool.Spawn(spawnContainer);
                            element.InitPerk(perk);
                            elements.Add(element);
                        }
                    }
                }
            }
        }
    }
}
