/*
 * Serializable pair joining a hero's CurrentData snapshot with MainData, which holds level,
 * experience and unlocks.
 */
using System;

[Serializable]
public class HeroData
{
    public readonly CurrentData CurrentData;
    public readonly MainData MainData;

    public HeroData(CurrentData currentData, MainData mainData)
    {
        CurrentData = currentData;
        MainData = mainData;
    }
}
