namespace KeyStorages
{
    /// <summary>
    /// The keys of the equipment's modifier (rune) slots: the player's action on which the slot's effect goes off.
    /// </summary>
    public enum ModifierSlotKeyStorage
    {
        /// <summary>
        /// Values follow declaration order; inserting or reordering members changes any value
        /// stored as an integer.
        /// </summary>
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
