using System.Linq;
using Quests;
using StandIn;
using UnityEngine;
using static Host.Scenes;

namespace Host
{
    /// <summary>
    /// The quests beside the forest's first side quest (host/Quests.cs), as the quest storage's asset and the scenes' files hold
    /// them: the main quests' asset (a region's quest started in its generation and completed at its base), and the quest panel
    /// that shows the main and the side quest in a location's UI.
    /// </summary>
    public static class Missions
    {
        /// <summary>The main quests' asset: the three regions' quests, each started in its region's generation and completed as the
        /// run reaches the region's base, and the two kill quests (no IMainQuest, so never started by the quest manager).</summary>
        public static void MainQuests(QuestStorage storage)
        {
            var forest = (ForestQuest.Settings)storage.GetSettings(typeof(ForestQuest));
            forest.AvaliableScenes = new[] { "ForestGeneration" };
            forest.CompleteScene = "ForestBase";
            var swamp = (SwampQuest.Settings)storage.GetSettings(typeof(SwampQuest));
            swamp.AvaliableScenes = new[] { "SwampGeneration" };
            swamp.CompleteScene = "SwampBase";
            var wasteland = (WastelandQuest.Settings)storage.GetSettings(typeof(WastelandQuest));
            wasteland.AvaliableScenes = new[] { "WastelandGeneration" };
            wasteland.CompleteScene = "WastelandBase";
            var main = ScriptableObject.CreateInstance<QuestSettingAsset>();
            foreach (var type in new[] { typeof(ForestQuest), typeof(SwampQuest), typeof(WastelandQuest), typeof(QuestKillBear), typeof(QuestKillBeast) })
            {
                ((Quests.Settings)storage.GetSettings(type)).LocalizatonKeyName = type.Name + "/Title";
                main.Quests.Add(new TypeReferences.TypeReference(type));
            }
            storage.MainQuestSettingAsset = Engine.Load(main);
        }

        /// <summary>The quest panel of a location's UI (the hub's and a base's too), active, so that it tells the quest manager that the
        /// UI is loaded: the main and the side quest's containers and the quest element's prefab (saved active, its title a child).</summary>
        public static void Panel(Component installer, GameObject ui)
        {
            var panel = Child(ui, "Quest Panel", typeof(RectTransform), typeof(QuestUIPanel));
            var component = panel.GetComponent<QuestUIPanel>();
            Set(component, "mainQuestContainer", Child(panel, "Main Quest", typeof(RectTransform)).transform);
            Set(component, "sideQuestContainer", Child(panel, "Side Quest", typeof(RectTransform)).transform);
            var element = Engine.Prefab("Quest", typeof(RectTransform), typeof(CanvasGroup), typeof(UnityEngine.UI.LayoutElement), typeof(QuestUIElement));
            var quest = element.GetComponent<QuestUIElement>();
            Set(quest, "questTitle", AsAsset(() => Child(element, "Title", typeof(RectTransform), typeof(TMPro.TextMeshProUGUI))).GetComponent<TMPro.TMP_Text>());
            Set(quest, "questTitleGroup", element.GetComponent<CanvasGroup>());
            Set(quest, "layoutElement", element.GetComponent<UnityEngine.UI.LayoutElement>());
            Set(component, "questUIElementPrefab", Engine.Load(element).GetComponent<QuestUIElement>());
            Engine.Load(panel);
            Set(installer, "questUIPanel", component);
        }
    }
}
