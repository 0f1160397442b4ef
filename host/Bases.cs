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
