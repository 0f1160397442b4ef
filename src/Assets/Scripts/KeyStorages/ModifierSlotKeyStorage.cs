namespace KeyStorages
{
    /// <summary>
    /// Ключи слотов модификаторов (рун) снаряжения: по какому действию игрока срабатывает эффект слота.
    /// </summary>
    public enum ModifierSlotKeyStorage
    {
        Attack,
        PerfectAttack,
        ChargedAttack,
        Block,
        Parry,
        Shoot,
        AltShoot,
        PerfectShoot,
        ChargedShoot,
        SpecialHit
    }
}
