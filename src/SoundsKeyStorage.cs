/// <summary>
/// Holds two public static arrays of path-style keys: Sounds for NPC and enemy effects, VideoSounds
/// for video clip audio. As mutable public fields, their contents can be changed by any code at run
/// time.
/// </summary>
public static class SoundsKeyStorage
{
   public static string[] Sounds = 
   {
      "Actors/NPC/ForestBase/Cat/CatIn",
      "Actors/NPC/ForestBase/Cat/CatOut",
      "Actors/NPC/SwampBase/BabaYaga/Act",
      "SFX/Swamp_Hub/YagaApplyed",
      "Actors/NPC/WastelandBase/Gorynich/ActIn",
      "Actors/NPC/WastelandBase/Gorynich/ActOut",
      "Actors/NPC/WastelandBase/Gorynich/Hungry",
      "Actors/Enemies/FinalBoss/VoiceHit"
   };
   
   /// <summary>
   /// Clip entries come in eleven pairs, rus then eng, followed by one entry with no language
   /// folder.
   /// </summary>
   public static string[] VideoSounds = 
   {
      "VideoClips/rus/Intro",
      "VideoClips/eng/Intro",
      "VideoClips/rus/FirstSlot", 
      "VideoClips/eng/FirstSlot",
      "VideoClips/rus/SecondSlotRus", 
      "VideoClips/eng/SecondSlotRus",
      "VideoClips/rus/CatFirstVideo", 
      "VideoClips/eng/CatFirstVideo",
      "VideoClips/rus/DieBySword",
      "VideoClips/eng/DieBySword",
      "VideoClips/rus/FinalTreeDieBySword",
      "VideoClips/eng/FinalTreeDieBySword",
      "VideoClips/rus/FinalTreeDieByGods",
      "VideoClips/eng/FinalTreeDieByGods",
      "VideoClips/rus/FinalCatNewMaster",
      "VideoClips/eng/FinalCatNewMaster",
      "VideoClips/rus/FinalCatDieByPows",
      "VideoClips/eng/FinalCatDieByPows",
      "VideoClips/rus/FinalTrueEnd",
      "VideoClips/eng/FinalTrueEnd",
      "VideoClips/rus/FinalReturnHome",
      "VideoClips/eng/FinalReturnHome",
      "VideoClips/YagaClip"
   };
}
