/// <summary>
/// The keys of the player states in which a modifier goes off (ModifierData.StateId).
/// </summary>
public enum ModifierStateKeyStorage
{
    /// <summary>
    /// StateId is kept as a string, so these member names should stay stable.
    /// </summary>
    Parry,
    Dash,
    Dash2
}
