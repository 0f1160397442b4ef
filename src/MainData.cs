/*
 * Immutable, serializable hero progression: hero type, level, experience, talent points, three
 * area unlock flags and whether the prologue is done.
 */
using System;

[Serializable]
public class MainData
{
    /// <summary>
    /// Stored as a System.Type, so the value names a class, Knight by default.
    /// </summary>
    public readonly Type HeroType;
    public readonly int Level;
    public readonly int Experience;
    public readonly int TalentPoints;
    public readonly bool ForestIsAvailable;
    public readonly bool GraveIsAvailable;
    public readonly bool SwampIsAvailable;
    public readonly bool PrologueIsDone;

    /// <summary>
    /// Fresh-start values: a Knight at level 1 with no experience or talent points, every area
    /// locked and the prologue not done.
    /// </summary>
    public MainData()
    {
        HeroType = typeof(Knight);
        Level = 1;
        Experience = 0;
        TalentPoints = 0;
        ForestIsAvailable = false;
        GraveIsAvailable = false;
        SwampIsAvailable = false;
        PrologueIsDone = false;
    }

    public MainData(
        Type heroType,
        int level,
        int experience,
        int talentPoints,
        bool forestIsAvailable,
        bool graveIsAvailable,
        bool swampIsAvailable,
        bool prologueIsDone)
    {
        HeroType = heroType;
        Level = level;
        Experience = experience;
        TalentPoints = talentPoints;
        ForestIsAvailable = forestIsAvailable;
        GraveIsAvailable = graveIsAvailable;
        SwampIsAvailable = swampIsAvailable;
        PrologueIsDone = prologueIsDone;
    }
}
