namespace Enemy
{
    /// <summary>The enemies' animation state names that the bosses take by nameof (Lykho, FinalBoss).</summary>
    public enum Enemy
    {
        /// <summary>
        /// Member names are used as animation state names, so renaming one changes that string.
        /// </summary>
        Damage,
        Death,
    }
}
