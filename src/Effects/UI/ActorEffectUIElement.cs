/*
 * Pooled icon for one entry in an actor's status row, showing a rune effect, a perk or a weak
 * effect. Init(Effect) picks the icon from the rune settings by effect type and keeps a stack
 * label in step with the effect's stacks. Each Init variant first clears the previous
 * subscription, so a reused element stops tracking its old effect.
 */
using System.Linq;
using Effects.Base;
using Perks;
using ScrObj;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Effects.UI
{
    public class ActorEffectUIElement : MonoBehaviour, IPoolable<Transform>, System.IDisposable
    {
        public class Pool : Custom.MyMonoPool<Transform, ActorEffectUIElement>
        {
            public Pool() { }
        }
        [SerializeField]
        private Image image;
        [SerializeField]
        private TextMeshProUGUI count;
        [SerializeField]
        private Modifiers.Runes.RuneView settings;
        [SerializeField]
        private Sprite weakEffect;
        public Effect assignedEffect;
        private CompositeDisposable disposable = new CompositeDisposable();
        private EffectsSettings effectsSettings;
        RuneSettings runeSettings;

        [Inject]
        private void Init(EffectsSettings effectsSettings, RuneSettings runeSettings)
        {
            this.effectsSettings = effectsSettings;
            this.runeSettings = runeSettings;
        }

        private void Update()
        {
        }

        public void Init(Effect effect)
        {
            assignedEffect = effect;
            // First throws when no rune setting matches the effect's exact type, so every effect
            // passed here needs one.
            image.sprite = runeSettings.runeSettings.First((x) => x.EffectType.Type == effect.GetType()).EffectIcon;
            count.text = "";
            disposable?.Clear();
            assignedEffect.Stacks.OnStacksUpdated.Subscribe(_ =>
            {
                string info = "";
                int stacks = assignedEffect.Stacks.ActiveStacks.Count();
                if (assignedEffect != null)
                    if (stacks > 1)
                    {
                        // The label stays empty for a single stack and reads "x3" for three.
                        info = $"x{stacks}";
                    }
                count.text = info;
            }).AddTo(disposable);
        }
        public void InitPerk(IPerk perk)
        {
            image.sprite = perk.Icon;
            count.text = "";
            disposable?.Clear();
        }
        public void InitNonRuneEffect(Effect effect)
        {
            // Only WeakEffect gets its own sprite here; for other effects the sprite is left
            // unchanged.
            if (effect is Effects.Concrete.WeakEffect)
            {
                image.sprite = weakEffect;
            }
            count.text = "";
            disposable?.Clear();
        }

        public void OnSpawned(Transform parent)
        {
            // Passing false keeps the element's local layout under the new parent.
            transform.SetParent(parent, false);
        }

        public void OnDespawned()
        { }

        public void Dispose()
        {
            disposable?.Dispose();
        }
    }
}
