/// <summary>
/// Holds the EffectFactory given to its constructor in a private field.
/// </summary>
public class ModifierFactory
{
    private EffectFactory effectFactory;

    public ModifierFactory(EffectFactory effectFactory)
    {
        this.effectFactory = effectFactory;
    }
}
