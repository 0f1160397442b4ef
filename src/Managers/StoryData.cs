/*
 * Serializable story save record holding the names of cutscenes already shown plus dialogue
 * progress; the parameterless constructor starts both empty, the other keeps the given list and
 * object as they are.
 */
using System;
using System.Collections.Generic;

namespace Managers
{
    [Serializable]
    public class StoryData
    {
        public List<string> ShovedCutscenes = new List<string>();
        public StoryDialoguesData StoryDialoguesData = new StoryDialoguesData();

        public StoryData() { }
        public StoryData(List<string> shovedCutscenes, StoryDialoguesData storyDialoguesData)
        {
            ShovedCutscenes = shovedCutscenes;
            StoryDialoguesData = storyDialoguesData;
        }
    }
}
