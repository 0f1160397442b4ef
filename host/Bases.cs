using System;
using System.Linq;
using Blessings;
using StandIn;
using TypeReferences;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The bases' own objects (ForestBase, SwampBase, WastelandBase), as their scenes hold them beside the hub's: the fountain
    /// (its perk once a run, remembered in the base's data) and the blessing characters, each at the base whose act sound
    /// names it (SoundPath.Characters), paired with its quest by name.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>Each base's characters and the quest after which each offers its blessings (Yaga: the health it asks for,
        /// then the runes' removal).</summary>
        private static readonly (string scene, (Type character, Type quest)[] characters)[] BaseCharacters =
        {
            ("ForestBase", new[] { (typeof(Silvan), typeof(FindSilvanQuest)), (typeof(Brownies), typeof(CatchBrowniesQuest)),
                (typeof(Forge), typeof(global::Quests.IgniteForgeQuest)), (typeof(Sirin), typeof(RescueSirinQuest)) }),
            ("SwampBase", new[] { (typeof(Yaga), typeof(YagaHealthQuest)), (typeof(Kikimora), typeof(ExchangeWithKikimoraQuest)),
                (typeof(Mermaid), typeof(global::Quests.MermaidHolyWaterQuest)), (typeof(Polkan), typeof(DefendPolkanQuest)) }),
            ("WastelandBase", new[] { (typeof(Viy), typeof(global::Quests.HelpViyQuest)), (typeof(Firebird), typeof(CatchGrainsQuest)),
                (typeof(Tugarin), typeof(global::Quests.HelpTugarinQuest)) }),
        };

        /// <summary>A base's fountain (3 units above the start) and characters (a row 3 units below it, 3 apart), each a 1 x 1
        /// trigger the player walks onto and uses; the blessing window's and the runes remover window's parts.</summary>
        private static void Base(string scene, Component hubInstaller)
        {
            Economy.Actionable("Fountain", typeof(FountainOnBase), new Vector3(0f, 3f, 0f), typeof(SpriteRenderer), typeof(TwinklingSpriteEffect));
            // The project's blessings by name, three to each character in turn (Yaga's offer is the runes' removal); the perks'
            // changing ones are left out: the equipment holds no other perk to change to.
            var blessings = typeof(Startup).Assembly.GetTypes().Where(t => !t.IsAbstract && IsBlessing(t))
                .Except(new[] { typeof(ChangePrimaryPerkBlessing), typeof(ChangeSecondaryPerkBlessing) }).OrderBy(t => t.Name).ToArray();
            var all = BaseCharacters.SelectMany(b => b.characters).Select(c => c.character).Where(c => c != typeof(Yaga)).ToList();
            var here = BaseCharacters.Single(b => b.scene == scene).characters;
            for (int i = 0; i < here.Length; i++)
            {
                var k = all.IndexOf(here[i].character);
                Character(here[i].character, here[i].quest, new Vector3(-4.5f + 3f * i, -3f, 0f),
                    k < 0 ? new Type[0] : Enumerable.Range(3 * k, 3).Select(j => blessings[j % blessings.Length]));
            }
            Economy.BlessingWindow(hubInstaller);
            RunesRemover(hubInstaller);
            StoryPlace(scene);
            if (scene == "ForestBase") Ending();
        }

        /// <summary>Each base's story dialogues by its character (the cat's, Yaga's, Gorynych's): before the final boss is killed,
        /// and after.</summary>
        private static readonly (string scene, string[] before, string[] after)[] BaseStories =
        {
            ("ForestBase", new[] { StoryKeyStorage.DialoguesKeys.FirstCatDialogue, StoryKeyStorage.DialoguesKeys.SecondCatDialogue },
                new[] { StoryKeyStorage.DialoguesKeys.CatDialogueAfterKillBoss }),
            ("SwampBase", new[] { StoryKeyStorage.DialoguesKeys.FirstYagaDialogue }, new[] { StoryKeyStorage.DialoguesKeys.YagaDialogueAfterKillBoss }),
            ("WastelandBase", new[] { StoryKeyStorage.DialoguesKeys.FirstGorynychDialogue }, new[] { StoryKeyStorage.DialoguesKeys.GorynychDialogueAfterKillBoss }),
        };

        /// <summary>A base's story trigger (a 1 x 1 trigger 3 units left of the fountain, where the forest's cat stands): its story
        /// elements, children, each starting its dialogue through a dialogue starter; the first one still to show is shown.</summary>
        private static void StoryPlace(string scene)
        {
            var story = BaseStories.Single(b => b.scene == scene);
            var go = new GameObject("Story Trigger", typeof(StoryTrigger));
            go.transform.position = new Vector3(-3f, 3f, 0f);
            Trigger(go, 1f);
            Set(go.GetComponent<StoryTrigger>(), "storyElements", story.before.Select(id => StoryStep(go, typeof(BeforeKillBoss), id))
                .Concat(story.after.Select(id => StoryStep(go, typeof(AfterKillBoss), id))).ToArray());
            Engine.Load(go);
        }

        private static StoryElement StoryStep(GameObject trigger, Type type, string id)
        {
            var go = Child(trigger, id, type, typeof(DialogueStarter));
            var element = (StoryElement)go.GetComponent(type);
            Set(element, "DialogueID", id);
            Set(go.GetComponent<DialogueStarter>(), "DialogueID", id);
            StandIn.Ui.AddPersistentListener((UnityEngine.Events.UnityEventBase)Get(element, "StartEvent"), go.GetComponent<DialogueStarter>(), "StartDialogue");
            return element;
        }

        /// <summary>
        /// The forest base's ending: the cat (3 units left of the fountain, a 1 x 1 trigger used with the action button; off until
        /// the final trigger's dialogue ends), its farewell as the player comes near (a 3 x 3 trigger around it) and the final trigger
        /// (with Koshchei's sword: the cat's final dialogue, then the cat's use opens the ask window; its answer plays an ending).
        /// </summary>
        private static void Ending()
        {
            var cat = new GameObject("Cat", typeof(UsableObject), typeof(Highlight), typeof(Actors.NPC.ForestBase.Cat));
            cat.transform.position = new Vector3(-3f, 3f, 0f);
            Trigger(cat, 1f);
            cat.GetComponent<Actors.NPC.ForestBase.Cat>().enabled = false;
            Engine.Load(cat);

            var farewell = new GameObject("Forest Base Dialogues", typeof(ForestBaseDialogues));
            farewell.transform.position = cat.transform.position;
            Trigger(farewell, 3f);
            Set(farewell.GetComponent<ForestBaseDialogues>(), "cat", cat.transform);
            Engine.Load(farewell);

            var go = new GameObject("Final Story Trigger", typeof(FinalStoryTrigger));
            var final = go.GetComponent<FinalStoryTrigger>();
            Set(final, "DialogueID", StoryKeyStorage.DialoguesKeys.FinalDialogueCat);
            foreach (var ending in StoryKeyStorage.EndingIDs) Set(final, ending, ending); // each ending's cutscene: the video of its name
            Set(final, "character", cat.GetComponent<Actors.NPC.ForestBase.Cat>());
            foreach (var key in new[] { "title", "ask", "buttonYes", "buttonNo" }) Set(final, key, "FinalStoryTrigger/" + key);
            StandIn.Ui.AddPersistentListener((UnityEngine.Events.UnityEventBase)Get(cat.GetComponent<Actors.NPC.ForestBase.Cat>(), "StartEvent"), final, "ShowAskWindow");
            StandIn.Ui.AddPersistentListener((UnityEngine.Events.UnityEventBase)Get(final, "EndEvent"), final, "TeleportToBeach");
            Engine.Load(go);
        }

        /// <summary>
        /// A blessing character: it is used (UsableObject) and highlighted, its quest named; its look before and after its quest
        /// are children, the trigger on the latter (its body the character's), so that it is used once its quest is completed.
        /// Yaga stands from the start with her quest's giver (QuestableYaga), which lets her act once her quest is completed.
        /// </summary>
        private static void Character(Type type, Type quest, Vector3 position, System.Collections.Generic.IEnumerable<Type> blessings)
        {
            var yaga = type == typeof(Yaga);
            var go = new GameObject(type.Name, new[] { typeof(Rigidbody2D), typeof(UsableObject), typeof(Highlight) }
                .Concat(yaga ? new[] { typeof(QuestableYaga) } : new Type[0]).Append(type).ToArray());
            go.transform.position = position;
            go.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
            var character = (BlessingCharacter)go.GetComponent(type);
            Set(character, "<QuestType>k__BackingField", new TypeReference(quest));
            var offer = ScriptableObject.CreateInstance<BlessingSettingsAsset>();
            offer.Blessing = blessings.Select(t => new TypeReference(t)).ToArray();
            Set(character, "blessing", Engine.Load(offer));
            Set(character, "defaultGO", Child(go, "Default", typeof(SpriteRenderer)));
            Set(character, "completedQuestGO", Child(go, "Completed", typeof(SpriteRenderer)));
            Trigger(yaga ? go : Child(go, "Completed"), 1f);
            if (yaga)
            {
                character.enabled = false;
                Set(go.GetComponent<QuestableYaga>(), "yaga", character);
            }
            Engine.Load(go);
        }

        /// <summary>The runes remover window's element prefab (saved active; its description names the equipment) and its container.</summary>
        private static void RunesRemover(Component hubInstaller)
        {
            Set(hubInstaller, "runesPlace", Engine.Load(new GameObject("Runes Place", typeof(RunesPlace))).GetComponent<RunesPlace>());
            AsAsset(() =>
            {
                var window = (Component)Get(hubInstaller, "runesRemoverWindow");
                var container = new GameObject("Elements", typeof(RectTransform));
                container.transform.SetParent(window.transform, false);
                Set(window, "elementContainer", container.transform);
                var element = (Component)Get(window, "elementPrefab");
                element.gameObject.SetActive(true);
                Set(element, "LocalizatonKeyName", "RunesRemover/Description");
            });
        }

        private static bool IsBlessing(Type t)
        {
            for (; t != null; t = t.BaseType)
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Blessing<,>)) return true;
            return false;
        }
    }
}
