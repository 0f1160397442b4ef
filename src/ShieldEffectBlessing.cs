/*
 * Puts a shield effect on the player when the blessing is applied. The effect comes from the
 * injected EffectFactory. Its shield amount is set from settings, and then it is added to the
 * player.
 */
using Architecture;
using Blessings;
using Effects.Concrete;
using System;
using Buffs;

public class ShieldEffectBlessing : Blessing<ShieldEffectBlessing.Settings,
    ShieldEffectBlessing.Data>
{
    private EffectFactory effectFactory;
    public ShieldEffectBlessing(Settings improvementSettings, Data improvementData, EffectFactory effectFactory) : base(improvementSettings, improvementData)
    {
        this.effectFactory = effectFactory;
    }

    public override string GetDescription()
    {
        return string.Format(LocalizationManager.GetText(ImprovementSettings.LocalizatonKeyDescription), ImprovementSettings.ShieldValue);
    }

    public override void Apply(PlayerStateBehaviour player)
    {
        // The cast depends on the factory returning a ShieldEffect for this type.
        var shield = (ShieldEffect) effectFactory.Create(typeof(ShieldEffect), 1, player);
        // Set before AddEffect so the shield starts with the configured amount.
        shield.ShieldData.Value = ImprovementSettings.ShieldValue;
        player.AddEffect(shield);
    }

    [Serializable]
    public class Settings : BlessingSettings
    {
        public int ShieldValue;
    }

    [Serializable]
    public class Data : BlessingData
    {
        
    }
}
