using System.Linq;
using StandIn;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The cutscenes' data, as the cutscenes storage's asset holds it: a cutscene for each video id the code asks for
    /// (StoryKeyStorage.VideoIDs), each a blank video clip, no subtitles, and its voice-over's keys (SoundsKeyStorage.VideoSounds);
    /// the slot cutscenes that the hub's SlotCountCutsceneStarter shows when a character slot is added: the first and the second.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>Each video id's voice-over clip: "VideoClips/rus/NAME" and "VideoClips/eng/NAME" (the swamp boss's one clip for both).</summary>
        private static readonly (string id, string clip)[] CutsceneClips =
        {
            ("OpenerVideo", "Intro"), ("CatStory", "CatFirstVideo"), ("SwampBossKill", null), ("DieFromSwordInCastle", "DieBySword"),
            ("DrunkWaterKillCat", "FinalCatNewMaster"), ("DrunkWaterKillWood", "FinalTreeDieBySword"),
            ("NotDrunkWaterKillCat", "FinalCatDieByPows"), ("NotDrunkWaterKillWood", "FinalTreeDieByGods"), ("TrueEnding", "FinalTrueEnd"),
            ("FirstSlot", "FirstSlot"), ("SecondSlot", "SecondSlotRus"), ("FinalReturnHome", "FinalReturnHome"),
        };

        private static readonly string[] SlotCutscenes = { StoryKeyStorage.VideoKeys.FirstSlot, StoryKeyStorage.VideoKeys.SecondSlot };

        private static void Cutscenes(CutscenesStorage storage)
        {
            storage.Datas = StoryKeyStorage.VideoIDs.Where(id => !SlotCutscenes.Contains(id)).Select(Cutscene).ToArray();
            storage.SlotCutsceneDatas = SlotCutscenes.Select((id, i) => new SlotCutsceneData { SlotCount = i + 1, Data = Cutscene(id) }).ToArray();
        }

        private static CutsceneData Cutscene(string id)
        {
            var clip = CutsceneClips.Single(c => c.id == id).clip;
            return new CutsceneData
            {
                ID = id,
                VideoClip = new UnityEngine.Video.VideoClip { name = id },
                Subtitles = new string[0],
                AudioKeys = new CutsceneAudioData
                {
                    Russian = clip == null ? "VideoClips/YagaClip" : "VideoClips/rus/" + clip,
                    Other = clip == null ? "VideoClips/YagaClip" : "VideoClips/eng/" + clip,
                },
            };
        }

        /// <summary>The project's localization object (a child of the project context): its languages, English (the first, so
        /// the current one at the start) and Russian, which a cutscene's voice-over is picked by.</summary>
        private static void Languages(GameObject projectContext)
        {
            AsAsset(() =>
            {
                var localization = Child(projectContext, "LeanLocalization", typeof(Lean.Localization.LeanLocalization)).GetComponent<Lean.Localization.LeanLocalization>();
                localization.AddLanguage("English");
                localization.AddLanguage("Russian");
            });
        }

        /// <summary>The hub's slot cutscene starter: the cutscene's end gives the camp's character choice back (HubCharactersCamp).</summary>
        private static void SlotCutscene(GameObject hub, GameObject starter)
        {
            if (hub == null || starter == null) return;
            StandIn.Ui.AddPersistentListener((UnityEngine.Events.UnityEventBase)Get(starter.GetComponent<SlotCountCutsceneStarter>(), "EndEvent"),
                hub.GetComponent<Hub.HubCharactersCamp>(), "EnableAfterCutScene");
        }

        /// <summary>The hub's opening cutscene: a cutscene starter with its own defaults (OpenerVideo, played as it wakes, saved as
        /// shown), so that a new game begins with it once.</summary>
        private static void OpenerCutscene(string scene) => Root(scene, "Opener Cutscene", "CutsceneStarter");
    }
}
