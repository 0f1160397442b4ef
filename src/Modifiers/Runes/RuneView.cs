/*
 * Builds runes through the Zenject factory, either of a random effect type or of a given one, and
 * pairs each rune with its settings entry, which supplies the sprite. When a player uses the rune,
 * it hands its effect, settings and itself to the injected ChooseModifierPresenter and opens that
 * window for the player. ApplyAndDestroy then reports the rune's position on OnApplyed and removes
 * it.
 */
using System;
using System.Linq;
using Managers;
using ScrObj;
using UniRx;
using UnityEngine;
using Zenject;

namespace Modifiers.Runes
{
    /// <summary>
    /// A rune on the level (chest, shop, hub): used, it opens the window for choosing the equipment slot
    /// (ChooseModifierPresenter) that its effect goes into; once applied, it reports OnApplyed and disappears.
    /// </summary>
    public class RuneView : MonoBehaviour, IActionable
    {
        public class Factory : PlaceholderFactory<RuneView>
        {
            private readonly RuneSettings runeSettings;
            private readonly UnlockManager unlockManager;

            public Factory(RuneSettings runeSettings, UnlockManager unlockManager)
            {
                this.runeSettings = runeSettings;
                this.unlockManager = unlockManager;
            }

            /// <summary>A rune of a default type or of one that an achievement unlocked.</summary>
            public override RuneView Create()
            {
                // The candidates join the default types with the unlocked ones, which are resolved
                // from their stored type names. Distinct stops a type that is both default and
                // unlocked from being counted twice, which would double its weight in the draw.
                var types = runeSettings.defaultRuneTypes.Select(x => x.Type)
                    .Concat(unlockManager.UnlockedData.UnlockedRunes.Select(Type.GetType))
                    .Distinct().ToList();
                // The integer Random.Range excludes its upper bound, so with three types the index
                // is 0, 1 or 2.
                return CreateConcreteRune(types[UnityEngine.Random.Range(0, types.Count)]);
            }

            public RuneView CreateConcreteRune(Type effectType)
            {
                // base.Create lets Zenject instantiate and inject the rune, so Init has run before
                // the effect is set.
                var rune = base.Create();
                rune.SetEffect(effectType, runeSettings.runeSettings.FirstOrDefault(x => x.EffectType.Type == effectType));
                return rune;
            }
        }

        [SerializeField] private SpriteRenderer spriteRenderer;
        [SerializeField] private ButtonHintWithName buttonHint;

        public Subject<Transform> OnApplyed { get; } = new Subject<Transform>();
        public ButtonHintWithName ButtonHintWithName => buttonHint;
        public bool IsActed { get; set; }
        public Type EffectType { get; private set; }

        private RuneSettings.RuneData runeData;
        private ChooseModifierPresenter chooseModifierPresenter;

        [Inject]
        private void Init(ChooseModifierPresenter chooseModifierPresenter)
        {
            this.chooseModifierPresenter = chooseModifierPresenter;
        }

        public void SetEffect(Type effectType, RuneSettings.RuneData runeData)
        {
            EffectType = effectType;
            this.runeData = runeData;

            if (spriteRenderer != null)
                spriteRenderer.sprite = runeData.Sprite;
        }

        public void Act(GameObject actor)
        {
            var player = actor.GetComponent<PlayerStateBehaviour>();
            // This class never sets IsActed itself, so whatever code sets it decides when repeated
            // use is ignored; actors without a PlayerStateBehaviour are ignored as well.
            if (player == null || IsActed || EffectType == null)
                return;

            chooseModifierPresenter.CreateModifier(EffectType, runeData, this);
            chooseModifierPresenter.Open(player);
        }

        public void ApplyAndDestroy()
        {
            OnApplyed.OnNext(transform);
            Destroy(gameObject);
        }
    }
}
