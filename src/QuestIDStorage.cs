/// <summary>
/// Holds the quest identifiers as string constants, each equal to its own name through nameof, so
/// an ID such as "SwampQuest" matches its constant's spelling exactly. QuestIDs gathers all
/// fourteen constants into one array for code that needs to enumerate them. Nothing here checks
/// that a new constant is also added to the array.
/// </summary>
public sealed class QuestIDStorage
{
    public const string CatchBrowniesQuest = nameof(CatchBrowniesQuest);
    public const string CatchGrainsQuest = nameof(CatchGrainsQuest);
    public const string DefendPolkanQuest = nameof(DefendPolkanQuest);
    public const string ExchangeWithKikimoraQuest = nameof(ExchangeWithKikimoraQuest);
    public const string FindSilvanQuest = nameof(FindSilvanQuest);
    public const string IgniteForgeQuest = nameof(IgniteForgeQuest);
    public const string MermaidHolyWaterQuest = nameof(MermaidHolyWaterQuest);
    public const string RescueSirinQuest = nameof(RescueSirinQuest);
    public const string YagaHealthQuest = nameof(YagaHealthQuest);
    public const string HelpViyQuest = nameof(HelpViyQuest);
    public const string HelpTugarinQuest = nameof(HelpTugarinQuest);

    public const string ForestQuest = nameof(ForestQuest);
    public const string SwampQuest = nameof(SwampQuest);
    public const string WastelandQuest = nameof(WastelandQuest);


    /// <summary>
    /// The order differs from the declarations: the two Help quests come last. The field is static
    /// and not readonly, so any caller can replace or edit the shared array.
    /// </summary>
    public static string[] QuestIDs = new []
    {
        CatchBrowniesQuest,
        CatchGrainsQuest,
        DefendPolkanQuest,
        ExchangeWithKikimoraQuest,
        FindSilvanQuest,
        IgniteForgeQuest,
        MermaidHolyWaterQuest,
        RescueSirinQuest,
        YagaHealthQuest,
        ForestQuest,
        SwampQuest,
        WastelandQuest,
        HelpViyQuest,
        HelpTugarinQuest
    };
}
