/// <summary>
/// Готовые к показу строки характеристик игрока для всплывающего окна PopUpPlayerStats.
/// </summary>
public struct PlayerStatsInfo
{
    public string Damage;
    public string Defence;
    public string Speed;
    public string AttackSpeed;
    public string DodgeChance;
    public string CritDamage;
    public string CritChance;
}
