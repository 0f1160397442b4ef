/// <summary>
/// How the hit actor's state machine reacts to a damage.
/// </summary>
public enum StateReactionType
{
    /// <summary>
    /// Only Default, AltDamageState and NonStopping trigger a reaction in
    /// StateBehaviour.DealDamage.
    /// </summary>
    Default,
    AltDamageState,
    NonStopping,
    Empty,
    Hit,
    Damage,
    DoNothing,
    OnlyStunCheck,
    ByType
}
