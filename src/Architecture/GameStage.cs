namespace Architecture
{
    /// <summary>Where the run stands: each land (forest, swamp, wasteland, castle) in its stages, its elite and its
    /// boss location. Saved as its number (ResettableGameData.GameStage), so the order is kept.</summary>
    public enum GameStage
    {
        /// <summary>
        /// Stages are stored by number from Forest1 at zero, so inserting a value shifts every
        /// later stage in existing saves.
        /// </summary>
        Forest1,
        ForestElite,
        Forest2,
        ForestBoss,
        Swamp1,
        SwampElite,
        Swamp2,
        SwampBoss,
        Wasteland1,
        WastelandElite,
        Wasteland2,
        WastelandBoss,
        Castle1,
        CastleElite,
        Castle2,
        CastleBoss,
        Castle3,
    }
}
