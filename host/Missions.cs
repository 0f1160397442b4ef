using System;
using System.Linq;
using Architecture;
using InsaneScatterbrain.ScriptGraph;
using Quests;
using StandIn;
using UnityEngine;
using UnityEngine.AI;

namespace Host
{
    /// <summary>
    /// The quests beside the forest's first side quest (host/Quests.cs), as the quest storage's asset and the scenes' files hold
    /// them: the main quests' asset (a region's quest started in its generation and completed at its base), the other stages' side
    /// quests with what their rooms' graphs lay for them, and the quest panel that shows the main and the side quest in a location's UI.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>The main quests' asset: the three regions' quests, each started in its region's generation and completed as the
        /// run reaches the region's base, and the two kill quests (no IMainQuest, so never started by the quest manager).</summary>
        private static void MainQuests(QuestStorage storage)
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
        private static void QuestPanel(Component installer, GameObject ui)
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

        /// <summary>The other stages' side quests, each in its region's generation: the forest's second stage (the first holds Silvan)
        /// the brownies to catch and the forge's stones to light, two rooms each. A quest's map input names what its stage's graph lays.</summary>
        private static void SideQuests(QuestStorage storage)
        {
            var brownies = (CatchBrowniesQuest.Settings)storage.GetSettings(typeof(CatchBrowniesQuest));
            brownies.MapGraphInputId = "Brownie";
            brownies.Requested = 2;
            brownies.Skins = Enumerable.Range(0, 2).Select(_ => Engine.Load(ScriptableObject.CreateInstance<AnimatorSpriteSwapSystem.AnimatorReskin>())).ToArray();
            var forge = (IgniteForgeQuest.Settings)storage.GetSettings(typeof(IgniteForgeQuest));
            forge.MapGraphInputId = "Stone";
            forge.Requested = 2;
            var sprite = (Sprite)Activator.CreateInstance(typeof(Sprite), true); // blank, as the stones' art stands here
            forge.StoneDatas = new[] { new IgniteForgeQuest.StoneData { HeadSprite = sprite, ActiveHeadSprite = sprite, GroundSprite = sprite } };
            storage.QuestSettingAssets = storage.QuestSettingAssets
                .Append(SideQuestSet(GameStage.Forest2, "ForestGeneration", typeof(CatchBrowniesQuest), typeof(IgniteForgeQuest)))
                .ToArray();
        }

        private static QuestSettingAsset SideQuestSet(GameStage stage, string generation, params Type[] quests)
        {
            var set = ScriptableObject.CreateInstance<QuestSettingAsset>();
            set.AvaliableStages.Add(stage);
            set.AvaliableGeneration = generation;
            set.Quests.AddRange(quests.Select(q => new TypeReferences.TypeReference(q)));
            return Engine.Load(set);
        }

        /// <summary>A generation's graph nodes that lay its side quests' objects in a quest room (as many as the quest's input says).</summary>
        private static void SideQuestPlaces(string scene, ScriptGraphGraph graph)
        {
            AsAsset(() =>
            {
                if (scene == "ForestGeneration")
                {
                    graph.Place("Brownie", Brownie());
                    graph.Place("Stone", Stone());
                }
            });
        }

        /// <summary>A brownie: it runs from the player who comes within 3 units (its run trigger) and is caught by a touch (its
        /// catch trigger, 0.5 units).</summary>
        private static GameObject Brownie()
        {
            var brownie = Engine.Prefab("Brownie", typeof(NavMeshAgent), typeof(Animator), typeof(QuestableBrownie), typeof(Zenject.ZenAutoInjecter));
            var component = brownie.GetComponent<QuestableBrownie>();
            Set(component, "agent", brownie.GetComponent<NavMeshAgent>());
            Set(component, "animator", brownie.GetComponent<Animator>());
            Set(component, "runTrigger", CircleTrigger(brownie, "Run Trigger", 3f));
            Set(component, "catchTrigger", CircleTrigger(brownie, "Catch Trigger", 0.5f));
            return Engine.Load(brownie);
        }

        /// <summary>A forge's stone: a 1 x 1 body that the player's blows hit (a fire rune's blow lights it).</summary>
        private static GameObject Stone()
        {
            return Engine.Load(Engine.Prefab("Stone", typeof(BoxCollider2D), typeof(QuestableStone), typeof(Zenject.ZenAutoInjecter)));
        }

        private static Collider2D CircleTrigger(GameObject parent, string name, float radius)
        {
            var trigger = Child(parent, name, typeof(CircleCollider2D)).GetComponent<CircleCollider2D>();
            trigger.isTrigger = true;
            trigger.radius = radius;
            return trigger;
        }
    }
}
