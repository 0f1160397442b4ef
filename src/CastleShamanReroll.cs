/// <summary>
/// Reroll that only supplies its own blessing sound path.
/// </summary>
public class CastleShamanReroll : Reroll
{
    public override string GetActSound()
    {
        return "SFX/Castle_location/RerollBlessing";
    }
}
