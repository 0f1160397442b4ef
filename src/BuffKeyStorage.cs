/// <summary>The buffs that BuffFactory.Create(string) can make by their name alone (the Buff classes of the global
/// namespace, which Type.GetType finds by a bare name); ChooseArtifactManager lists them.</summary>
public enum BuffKeyStorage
{
    /// <summary>
    /// Each member must match a Buff class name exactly. Renaming either side breaks creation by
    /// name.
    /// </summary>
    ActionableItemCooldownBuff,
    CurseEffectCritChenceBuff,
    DashStaminaBuff,
    FratricideBuff,
    HealOnChangeRoomBuff,
    KoshcheiSword,
    LatexGloves,
    MagnetBuff,
    MoreDamageByEffectStackBuff,
    TemporaryMaxHealthBuff,
}
