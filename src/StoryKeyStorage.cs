/*
 * String keys for videos, endings and story dialogues, grouped in nested classes and gathered into
 * static arrays. CutsceneData, StoryDialogue and StoryItemCreater reference these arrays through
 * private static properties. Dialogue assets must use the same strings as DialoguesKeys for
 * StoryDialoguesController to find them by id.
 */
using UnityEngine;

public sealed class StoryKeyStorage
{
    /// <summary>
    /// Reading a VideoKeys field runs that nested class's static initializer first, so the array
    /// gets the assigned strings. The order here differs from VideoKeys, with the two slot keys
    /// placed before FinalReturnHome.
    /// </summary>
    public static string[] VideoIDs = {VideoKeys.FirstVideo, VideoKeys.CatStory, VideoKeys.SwampBossKill, VideoKeys.DieFromSwordInCastle, VideoKeys.DrunkWaterKillCat,
    VideoKeys.DrunkWaterKillWood, VideoKeys.NotDrunkWaterKillCat, VideoKeys.NotDrunkWaterKillWood, VideoKeys.TrueEnding,VideoKeys.FirstSlot, VideoKeys.SecondSlot, VideoKeys.FinalReturnHome};

    /// <summary>
    /// Each ending key holds the same string as the matching video key, so an ending and its video
    /// share one id, e.g. "TrueEnding" in both.
    /// </summary>
    public static string[] EndingIDs = {EndingKeys.DrunkWaterKillCat, EndingKeys.DrunkWaterKillWood, EndingKeys.NotDrunkWaterKillCat,
    EndingKeys.NotDrunkWaterKillWood, EndingKeys.TrueEnding};

    /// <summary>
    /// Holds all ten DialoguesKeys fields.
    /// </summary>
    public static string[] DialoguesIDs =
    {
      DialoguesKeys.FirstCatDialogue,
      DialoguesKeys.SecondCatDialogue,
      DialoguesKeys.FirstYagaDialogue,
      DialoguesKeys.FirstGorynychDialogue,
      DialoguesKeys.FirstKillFinalBossDialogue,
      DialoguesKeys.CatDialogueAfterKillBoss,
      DialoguesKeys.YagaDialogueAfterKillBoss,
      DialoguesKeys.GorynychDialogueAfterKillBoss,
      DialoguesKeys.SecondKillFinalBossDialogue,
      DialoguesKeys.FinalDialogueCat
    };

    public sealed class VideoKeys
    {
        /// <summary>
        /// The arrays above copy these values when StoryKeyStorage initializes; a later assignment
        /// to a field does not change them.
        /// </summary>
        public static string FirstVideo = "OpenerVideo";
        public static string CatStory = "CatStory";
        public static string SwampBossKill = "SwampBossKill";
        public static string DieFromSwordInCastle = "DieFromSwordInCastle";
        public static string DrunkWaterKillCat = "DrunkWaterKillCat";
        public static string DrunkWaterKillWood = "DrunkWaterKillWood";
        public static string NotDrunkWaterKillCat = "NotDrunkWaterKillCat";
        public static string NotDrunkWaterKillWood = "NotDrunkWaterKillWood";
        public static string TrueEnding = "TrueEnding";
        public static string FinalReturnHome = "FinalReturnHome";
        public static string FirstSlot = "FirstSlot";
        public static string SecondSlot = "SecondSlot";
    }

    public sealed class DialoguesKeys
    {
        /// <summary>
        /// Field names and stored strings differ, e.g. FirstCatDialogue holds
        /// CatFirstDialogueBeforeKillBoss, so assets must use the string values.
        /// </summary>
        public static string FirstCatDialogue = "CatFirstDialogueBeforeKillBoss";
        public static string SecondCatDialogue = "CatSecondDialogueBeforeKillBoss";
        public static string FirstYagaDialogue = "YagaFirstDialogueBeforeKillBoss";
        public static string FirstGorynychDialogue = "GorynychFirstDialogueBeforeKillBoss";
        public static string FirstKillFinalBossDialogue = "FinalBossFirstKillDialogue";
        public static string CatDialogueAfterKillBoss = "CatFirstDialogueAfterKillBoss";
        public static string YagaDialogueAfterKillBoss = "YagaDialogueAfterKillBoss";
        public static string GorynychDialogueAfterKillBoss = "GorynychDialogueAfterKillBoss";
        public static string SecondKillFinalBossDialogue = "FinalBossSecondKillDialogue";
        public static string FinalDialogueCat = "FinalDialogueCat";
    }

    public sealed class EndingKeys
    {
        public static string DrunkWaterKillCat = "DrunkWaterKillCat";
        public static string DrunkWaterKillWood = "DrunkWaterKillWood";
        public static string NotDrunkWaterKillCat = "NotDrunkWaterKillCat";
        public static string NotDrunkWaterKillWood = "NotDrunkWaterKillWood";
        public static string TrueEnding = "TrueEnding";
    }


}
