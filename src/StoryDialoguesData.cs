/*
 * Serializable dialogue progress: IDs of story dialogues already shown, plus flags for the final
 * boss kill, holy water and the true ending; a new instance starts with an empty list and every
 * flag false.
 */
using System;
using System.Collections.Generic;
using Managers;

[Serializable]
public class StoryDialoguesData
{
    public List<string> ShovedStoryDialogues = new List<string>();
    public bool FinalBossWasKilled;
    public bool DrankHollyWater;
    public bool TrueEndingWasShowed;

    public StoryDialoguesData() { }

    public StoryDialoguesData(List<string> shovedStoryDialogues, bool finalBossWasKilled, bool drankHollyWater, bool trueEndingWasShowed)
    {
        ShovedStoryDialogues = shovedStoryDialogues;
        FinalBossWasKilled = finalBossWasKilled;
        DrankHollyWater = drankHollyWater;
        TrueEndingWasShowed = trueEndingWasShowed;
    }
}
