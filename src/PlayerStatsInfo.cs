/// <summary>
/// The player's stats as lines ready to show in the PopUpPlayerStats pop-up.
/// </summary>
public struct PlayerStatsInfo
{
    /// <summary>
    /// Each field holds text already formatted for display, not a raw number.
    /// </summary>
    public string Damage;
    public string Defence;
    public string Speed;
    public string AttackSpeed;
    public string DodgeChance;
    public string CritDamage;
    public string CritChance;
}
