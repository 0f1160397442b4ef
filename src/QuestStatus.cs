/// <summary>What a quest's line in the quest panel shows. A quest reports Start/Update/Fail/FailUpdate; the panel's
/// element reads the same values under the names of what it shows.</summary>
public enum QuestStatus
{
    /// <summary>
    /// The aliases below share these values, so reordering these five members changes what the
    /// aliases mean.
    /// </summary>
    ShowWithAnimation,
    ShowWithoutAnimation,
    Completed,
    Failed,
    HideWithoutAnimation,

    /// <summary>A quest just opened: shown with its animation.</summary>
    Start = ShowWithAnimation,
    /// <summary>A started quest applied again (a reload): shown at once.</summary>
    Update = ShowWithoutAnimation,
    /// <summary>A quest just failed: hidden in the fail colour.</summary>
    Fail = Failed,
    /// <summary>An already failed quest: hidden at once.</summary>
    FailUpdate = HideWithoutAnimation,
}

/// <summary>Where a quest takes place: in a room of the generated map (World) or in the location it starts in.</summary>
public enum QuestPlace
{
    World,
    Location,
}
