/// <summary>
/// String keys for the bleeding and fire effect entries.
/// </summary>
public sealed class EffectVFXKeyStorage
{
    public sealed class Effect
    {
        public const string Bleeding = "BleedingEffect";
        public const string Fire = "FireEffect";
    }
}
