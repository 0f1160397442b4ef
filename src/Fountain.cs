/*
 * Acts only for a player. It grants a level-1 HealthPerk under a fixed id and applies a HealEffect
 * sized from that perk's per-level health buff. It then reports the fountain POI and switches to
 * the used sprite, disabling the twinkle effect if present.
 */
using Effects.Base;
using Factories;
using Plugins.InsaneScatterbrain.MapGraph.DataSets;
using UnityEngine;
using Zenject;

public class Fountain : MonoBehaviour, IActionable
{
    [SerializeField]
    protected Sprite usedSprite;

    private const string healthPerkId = "FountainHealthPerk";

    protected SpriteRenderer spriteRenderer;
    private TwinklingSpriteEffect twinklingEffect;
    private EffectFactory effectFactory;

    [Inject] private PerkFactory perkFactory;

    [Inject]
    private void Init(EffectFactory effectFactory)
    {
        this.effectFactory = effectFactory;
    }

    private void Awake()
    {
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        twinklingEffect = GetComponent<TwinklingSpriteEffect>();
    }

    public virtual void Act(GameObject actor)
    {
        if (!actor.TryGetComponent(out PlayerStateBehaviour player)) return;

        var perk = perkFactory.Create(typeof(Perks.HealthPerk), null, 1, healthPerkId);
        player.RaceUpgradePerkManager.Add(perk);
        // The cast relies on perkFactory returning a HealthPerk for that type, so the heal amount
        // always matches the granted perk's settings.
        var effect = effectFactory.Create(typeof(Effects.Concrete.HealEffect), 1,
            ((Perks.HealthPerk)perk).ImprovementSettings.HealthBuffPerLevel, 0, 0.1f, Rarity.Common, player);
        player.EffectManager.AddEffect(effect, player);
        // Subscribers receive the POI key as a string.
        player.OnPoiApplyed.OnNext(POIKeyStorage.Fountain.ToString());

        spriteRenderer.sprite = usedSprite;
        if (twinklingEffect != null) twinklingEffect.enabled = false;
    }
}
