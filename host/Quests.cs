using System.Linq;
using StandIn;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The quests' and stories' data, as the quest storage's asset and the scenes' prefabs hold it: each quest's settings named by its
    /// class (QuestIDStorage's ids); one set of side quests, the forest's first stage's: finding Silvan, who asks for an artifact
    /// (the DamageByMaxHealthBuff's: a guess) and drops an amber when given it; the map graph lays Silvan in the quest's room.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>The project's quest storage, amber prefab and ask window's buttons.</summary>
        private static void Quests(Component installer)
        {
            var storage = (global::Quests.QuestStorage)Get(installer, "questStorage");
            foreach (var entry in storage.Settings) entry.Value.ID = entry.Key.Split('.').Last();
            var silvan = (FindSilvanQuest.Settings)storage.GetSettings(typeof(FindSilvanQuest));
            silvan.MapGraphInputId = "Silvan";
            silvan.Requested = 1;
            silvan.ArtifactSettings = Economy.Artifact(nameof(Buffs.DamageByMaxHealthBuff), ArtifactItem.ItemRarity.Common, false, typeof(Buffs.DamageByMaxHealthBuff));
            var forest = ScriptableObject.CreateInstance<global::Quests.QuestSettingAsset>();
            forest.AvaliableStages.Add(Architecture.GameStage.Forest1);
            forest.AvaliableGeneration = "ForestGeneration";
            forest.Quests.Add(new TypeReferences.TypeReference(typeof(FindSilvanQuest)));
            storage.QuestSettingAssets = new[] { Engine.Load(forest) };
            SideQuests(storage);
            MainQuests(storage);

            Set(installer, "amberObject", Engine.Load(Economy.Item(typeof(AmberObject))).GetComponent<AmberObject>());
            // The project's canvas that the ask window opens in: its windows' parent is a child of it.
            var canvas = Engine.Prefab("Main Canvas", typeof(RectTransform), typeof(ProjectCanvas));
            Set(canvas.GetComponent<ProjectCanvas>(), "windowsParent", Child(canvas, "Windows", typeof(RectTransform)).transform);
            Set(installer, "mainCanvas", Engine.Load(canvas).GetComponent<ProjectCanvas>());
            var ask = Get(installer, "askWindow");
            WindowButton(ask, "agreementButton", "Agreement");
            AddTo(Get(ask, "yesButtonText"), typeof(UI.Custom.LeanLocalizedTextMeshPro));
            AddTo(Get(ask, "noButtonText"), typeof(UI.Custom.LeanLocalizedTextMeshPro));

            // The story dialogues' asset: a dialogue for each id the game names (StoryKeyStorage.DialoguesIDs), one phrase keyed after it.
            ((StoryDialoguesStorage)Get(installer, "storyDialoguesStorage")).Dialogues = StoryKeyStorage.DialoguesIDs
                .Select(id => new StoryDialogue { ID = id, Phrases = new System.Collections.Generic.List<StoryPhrase> { new StoryPhrase { Name = id + "/Name", Phrase = id } } }).ToList();
        }

        /// <summary>The forest graph's node that lays Silvan (a quest's character: host/Missions.cs) as many times as its input says.</summary>
        private static void QuestPlaces(InsaneScatterbrain.ScriptGraph.ScriptGraphGraph graph)
        {
            graph.Place("Silvan", Engine.Load(Npc("Silvan", typeof(QuestableSilvan))));
        }
    }
}
