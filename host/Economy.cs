using System;
using System.Linq;
using System.Reflection;
using Buffs;
using StandIn;
using TypeReferences;
using UnityEngine;
using static Host.Scenes;

namespace Host
{
    /// <summary>
    /// The economy's game data, as the project's asset and prefab files hold it: the artifacts that Addressables loads, the
    /// scenes' artifact and potion prefabs (an item the player walks onto and acts on). The numbers and choices that no
    /// file holds are guesses (README, "Guesses").
    /// </summary>
    public static class Economy
    {
        /// <summary>The project's data: one artifact asset for each buff class that isn't a potion's (its id the buff's name;
        /// an actionable buff's artifact is an active one, the others Common, Rare and Epic in turn), none needing an unlock.</summary>
        public static void Make(Component projectInstaller)
        {
            var rarities = new[] { ArtifactItem.ItemRarity.Common, ArtifactItem.ItemRarity.Rare, ArtifactItem.ItemRarity.Epic };
            var passive = 0;
            var artifacts = BuffTypes.Value.Where(t => !Potions.Contains(t)).Select(buff =>
            {
                var action = typeof(IActionableBuff).IsAssignableFrom(buff);
                return (object)Artifact(buff.Name, action ? ArtifactItem.ItemRarity.Active : rarities[passive++ % rarities.Length], action, buff);
            }).ToArray();
            AddressableCatalog.Register("artifacts", artifacts);
            // The old artifacts' prefabs that their buffs place (Addressables' "artifactsOld" label): the fire totem, named by its key,
            // shooting from its "Attack Point" child.
            var totem = Engine.Prefab(nameof(ArtifactKeyStorage.FireTotem_Action), typeof(FireTotemArtifact));
            AsAsset(() => Child(totem, "Attack Point"));
            AddressableCatalog.Register("artifactsOld", Engine.Load(totem));

            // Each achievement's outputs: named after its class (a number after the first), reached once (where the asset left
            // the goal at 0), each giving 10 reputation.
            var storage = (Achievements.AchievementStorage)Get(projectInstaller, "achievementStorage");
            foreach (var settings in storage.Settings.Values)
            {
                var outputs = new System.Collections.Generic.List<Achievements.AchievementOutput>();
                Outputs(settings, outputs, 0);
                for (int i = 0; i < outputs.Count; i++)
                {
                    Set(outputs[i], "<Id>k__BackingField", settings.GetType().DeclaringType.Name + (i == 0 ? "" : (i + 1).ToString()));
                    if (outputs[i].MaxValue == 0) Set(outputs[i], "<MaxValue>k__BackingField", 1);
                    outputs[i].Rewards = new[] { new Achievements.IAchievement.Reward { RewardType = Achievements.IAchievement.RewardType.Reputation, ReputationCount = 10 } };
                }
            }
            // The runes' settings: a rune of each extendable effect (its key the effect's name), each a default rune; the fire rune
            // burns for 5 a second (2 more a level) for 3 s.
            var runes = (ScrObj.RuneSettings)Get(projectInstaller, "runeSettings");
            var effects = typeof(Startup).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Effects.Base.ExtendableEffect)) && !t.IsAbstract).ToList();
            runes.runeSettings = effects.Select(t => new ScrObj.RuneSettings.RuneData { EffectType = new TypeReference(t), Key = t.Name }).ToList();
            runes.defaultRuneTypes = effects.Select(t => new TypeReference(t)).ToList();
            ((ScrObj.EffectsSettings)Get(projectInstaller, "effectsSettings")).Datas.OfType<Effects.Concrete.FireEffect.FireData>().Single().ChangeValuesFromFactory(5f, 2f, 3f);
            // Each talent's name key: its class's name and "/Name" (a talent's view is found by its name).
            foreach (var talent in ((Storages.TalentStorage)Get(projectInstaller, "talentStorage")).EditorSettings)
                talent.LocalizatonKeyName = talent.GetType().DeclaringType.Name + "/Name";
            // Koshchei's sword's cutscene: the death by the sword (StoryKeyStorage's video of that name).
            ((Storages.BuffStorage)Get(projectInstaller, "buffStorage")).Settings.Values.OfType<KoshcheiSword.Settings>().Single().VideoId = StoryKeyStorage.VideoKeys.DieFromSwordInCastle;
            // The hub stone's drop-chance blessings: each adds 5 to its chance (a percent, as the enemies' drops read it).
            var blessings = (BlessingStorage)Get(projectInstaller, "blessingStorage");
            foreach (var chance in blessings.Settings.Values.Where(b => b.GetType().GetField("DropChence") != null))
                chance.GetType().GetField("DropChence").SetValue(chance, 5f);
        }

        /// <summary>The achievement outputs that a settings object holds, in its fields, lists and nested settings.</summary>
        private static void Outputs(object value, System.Collections.Generic.List<Achievements.AchievementOutput> found, int depth)
        {
            if (value == null || depth > 4) return;
            if (value is Achievements.AchievementOutput output) { if (!found.Contains(output)) found.Add(output); return; }
            if (value is System.Collections.IEnumerable list && !(value is string)) { foreach (var item in list) Outputs(item, found, depth + 1); return; }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is UnityEngine.Object || !type.IsSerializable) return;
            for (; type != null && type != typeof(object); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    Outputs(f.GetValue(value), found, depth + 1);
        }

        /// <summary>A location's item prefabs that its installer names (the hub's artifact item; a room's artifact item and
        /// potions): a trigger the player walks into and acts on; a potion's asset holds its buff (a positive potion's the
        /// positive one).</summary>
        public static void Items(Component sceneInstaller, GameObject ui)
        {
            // The artifact panel's rows (children of the panel, the shown row holding five images: a guess) and its image prefab: a
            // selectable that the panel joins to its neighbours.
            var panel = ui.GetComponentInChildren(Scenes.GameType("ArtifactPanel"), true);
            foreach (var row in new[] { "shovedArtifactsPanel", "hidenContainer", "hidenArtifactsPanel", "showMoreButtonContainer" })
            {
                var go = new GameObject(row, typeof(RectTransform));
                go.transform.SetParent(panel.transform, false);
                Set(panel, row, go.GetComponent<RectTransform>());
            }
            Set(panel, "shovedPanelLength", 5);
            var image = ((Component)Get(panel, "artifactImagePrefab")).gameObject;
            // The achievements' popups, shown in the UI (in the hub too).
            var completion = new GameObject("Achievements Completion", typeof(RectTransform), typeof(UI.PopUp.UIAchievementsCompletion));
            completion.transform.SetParent(ui.transform, false);
            Set(completion.GetComponent<UI.PopUp.UIAchievementsCompletion>(), "container", completion.transform);
            Set(completion.GetComponent<UI.PopUp.UIAchievementsCompletion>(), "isHub", sceneInstaller is Hub.HubInstaller);
            AsAsset(() =>
            {
                if (image.GetComponent<UI.Custom.CustomSelectable>() == null)
                {
                    Engine.Load(image.AddComponent<UI.Custom.CustomSelectable>());
                    // its sounds and the child text that shows the artifact's count
                    Set(image.GetComponent<ArtifactImage>(), "selectionSound", image.AddComponent<Custom.SelectableSounds>());
                    new GameObject("Count", typeof(RectTransform), typeof(TMPro.TextMeshProUGUI)).transform.SetParent(image.transform, false);
                }
            });

            foreach (var (field, buff) in new[] { ("artifactItem", (Type)null), ("potion", typeof(RandomChangeValueBuff)), ("positivePotion", typeof(PositiveChangeValueBuff)) })
            {
                var f = sceneInstaller.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic);
                if (f == null) continue;
                var prefab = Item(f.FieldType);
                var item = (ArtifactItem)prefab.GetComponent(f.FieldType);
                Set(item, "spriteRenderer", prefab.GetComponent<SpriteRenderer>());
                var label = new GameObject("UI", typeof(ArtifactItemUI));
                label.transform.SetParent(prefab.transform, false);
                Set(item, "artifactItemUI", label.GetComponent<ArtifactItemUI>());
                if (buff != null) item.SetSettings(Artifact(buff.Name, ArtifactItem.ItemRarity.Common, false, buff));
                f.SetValue(sceneInstaller, Engine.Load(prefab).GetComponent(f.FieldType));
            }
            // The rune prefab (a chest's, a shop's, the hub's runes place's), an item like the others.
            var runeField = sceneInstaller.GetType().GetField("runeView", BindingFlags.Instance | BindingFlags.NonPublic);
            if (runeField == null) return;
            var rune = Item(typeof(Modifiers.Runes.RuneView));
            Set(rune.GetComponent<Modifiers.Runes.RuneView>(), "spriteRenderer", rune.GetComponent<SpriteRenderer>());
            runeField.SetValue(sceneInstaller, Engine.Load(rune).GetComponent<Modifiers.Runes.RuneView>());
        }

        /// <summary>An item's prefab: a 1 x 1 trigger the player walks onto and acts on.</summary>
        internal static GameObject Item(Type type)
        {
            var prefab = Engine.Prefab(type.Name, typeof(SpriteRenderer), typeof(HighlightedObject), typeof(ActionedObject), type, typeof(Rigidbody2D));
            prefab.GetComponent<Rigidbody2D>().drag = 5f; // as the loot's body: a dropped item slides to a stop
            Trigger(prefab, 1f);
            return prefab;
        }

        /// <summary>A room's chest, as the castle's graph lays it: a 1 x 1 trigger the player walks onto and acts on (its sprite a
        /// child), injected as it is laid; it drops a potion, an artifact or a rune.</summary>
        internal static GameObject Chest()
        {
            var chest = Engine.Prefab("Chest", typeof(HighlightedObject), typeof(ActionedObject), typeof(Custom.ChestLoot), typeof(Zenject.ZenAutoInjecter));
            Child(chest, "GFX", typeof(SpriteRenderer));
            Trigger(chest, 1f);
            return Engine.Load(chest);
        }

        /// <summary>The hub's interactive objects, as its scene holds them: the blessing stone (the drop-chance blessings for amber),
        /// the upgrade tree (talents for reputation), the call board (the achievements), the hub bird (an artifact gift), each a
        /// 1 x 1 trigger the player walks onto and acts on, and the runes' place (where the rune remover lays the runes).</summary>
        public static void Hub(Component hubInstaller)
        {
            var offer = ScriptableObject.CreateInstance<BlessingSettingsAsset>();
            offer.Blessing = new[] { typeof(HealDropChenceBlessing), typeof(ArtifactFromMonsterChenceBlessing), typeof(DoubleArtifactChenceBlessing), typeof(DoubleMoneyDropChenceBlessing) }
                .Select(t => new TypeReference(t)).ToArray();
            Set(Actionable("Blessing Stone", typeof(Blessings.BlessingStone), new Vector3(0f, 3f, 0f)).GetComponent<Blessings.BlessingStone>(), "blessings", Engine.Load(offer));
            Actionable("Upgrade Tree", typeof(Custom.UpgradeTree), new Vector3(0f, -3f, 0f));
            Actionable("Call Board", typeof(Blessings.CallBoardOpener), new Vector3(3f, 3f, 0f), typeof(UsableObject), typeof(Highlight));
            Actionable("Hub Bird", typeof(Hub.HubBird), new Vector3(-3f, 3f, 0f));
            BlessingWindow(hubInstaller);
            AsAsset(() =>
            {
                // The call board window's container of achievement elements.
                var board = (Component)Get(hubInstaller, "callboardWindow");
                var elements = new GameObject("Achievements", typeof(RectTransform));
                elements.transform.SetParent(board.transform, false);
                Set(board, "elementsContainer", elements.transform);
                // The upgrade tree window's line prefab (its lock button, a button the window applies, and its talents' container)
                // and talent view prefab (a button too), saved active, and the lines' container in the window.
                var tree = (Component)Get(hubInstaller, "upgradeTreeWindow");
                var lines = new GameObject("Lines", typeof(RectTransform));
                lines.transform.SetParent(tree.transform, false);
                Set(tree, "container", lines.transform);
                var line = (Component)Get(tree, "line");
                line.gameObject.SetActive(true);
                var view = (Component)Get(tree, "view");
                view.gameObject.SetActive(true);
                Engine.Load(view.gameObject.AddComponent<UnityEngine.UI.Button>()); // the window's Apply chooses a selected view's talent
                var slider = new GameObject("Slider", typeof(RectTransform), typeof(UnityEngine.UI.Slider)); // each view's own level slider
                slider.transform.SetParent(view.transform, false);
                Set(view, "slider", Engine.Load(slider).GetComponent<UnityEngine.UI.Slider>());
                var lockButton = new GameObject("Lock", typeof(RectTransform), typeof(UnityEngine.UI.Button), typeof(TalentLineLock));
                lockButton.transform.SetParent(line.transform, false);
                Set(lockButton.GetComponent<TalentLineLock>(), "line", line);
                Set(line, "lockButton", lockButton.GetComponent<UnityEngine.UI.Button>());
                var talents = new GameObject("Talents", typeof(RectTransform));
                talents.transform.SetParent(line.transform, false);
                Set(line, "talentContainer", talents.transform);
                UpgradeTreeParts(tree, line);
            });
            Set(hubInstaller, "runesPlace", Engine.Load(new GameObject("Runes Place", typeof(RunesPlace))).GetComponent<RunesPlace>());
        }

        /// <summary>The upgrade tree window's description widget (a part of the window, injected with it), and its line prefab's
        /// ornament (a child holding one ornament for each side: first, middle, last) and its header's lock and select sprites
        /// for those sides.</summary>
        private static void UpgradeTreeParts(Component tree, Component line)
        {
            var description = new GameObject("Description", typeof(RectTransform), typeof(UI.Upgrades.UpgradeTreeDescriptionWidget));
            description.transform.SetParent(tree.transform, false);
            Set(tree, "descriptionWidget", Engine.Load(description).GetComponent<UI.Upgrades.UpgradeTreeDescriptionWidget>());
            var ornament = new GameObject("Ornament", typeof(RectTransform), typeof(TalentLineOrnament));
            ornament.transform.SetParent(line.transform, false);
            Set(ornament.GetComponent<TalentLineOrnament>(), "ornaments", Enum.GetNames(typeof(TalentLineOrnament.Side))
                .Select(side => Child(ornament, side)).ToArray());
            Set(line, "ornament", ornament.GetComponent<TalentLineOrnament>());
            var header = Get(line, "header");
            foreach (var sprites in new[] { "lockSprites", "selectSprites" })
                Set(header, sprites, Enum.GetNames(typeof(TalentLineOrnament.Side)).Select(side => new Sprite { name = side }).ToArray());
        }

        /// <summary>The blessing window's element prefabs, saved active (a placeholder is inactive), and their container in the window.</summary>
        internal static void BlessingWindow(Component hubInstaller) => AsAsset(() =>
        {
            var window = Get(hubInstaller, "chooseBlessingsWindow");
            foreach (var element in new[] { "blessingElement", "perkBlessingElement" }) ((Component)Get(window, element)).gameObject.SetActive(true);
            var container = new GameObject("Blessings", typeof(RectTransform));
            container.transform.SetParent(((Component)window).transform, false);
            Set(window, "blessingsContainer", container.transform);
        });

        internal static GameObject Actionable(string name, Type type, Vector3 position, params Type[] more)
        {
            var go = new GameObject(name, new[] { typeof(HighlightedObject), typeof(ActionedObject), type }.Concat(more).ToArray());
            go.transform.position = position;
            Trigger(go, 1f);
            return Engine.Load(go);
        }

        /// <summary>A trader's slot prefab (an artifact for sale), as a room's shop holds it; its locker reads the player when it is
        /// injected, so it is made once the player is there.</summary>
        public static GameObject Trader()
        {
            return AsAsset(() => Engine.Load(TraderSlot()));
        }

        private static GameObject TraderSlot()
        {
            var trader = new GameObject("Trader", typeof(Assets.Scripts.Shop.ShopSlotArtifact), typeof(Assets.Scripts.Shop.ShopSlotLocker));
            Trigger(trader, 1f);
            var locker = trader.GetComponent<Assets.Scripts.Shop.ShopSlotLocker>();
            Set(locker, "shopSlot", trader.GetComponent<Assets.Scripts.Shop.ShopSlotArtifact>());
            var tag = new GameObject("UI");
            tag.transform.SetParent(trader.transform, false);
            tag.SetActive(false);
            Set(locker, "ui", tag);
            var price = new GameObject("Price", typeof(ShopSlotPrice));
            price.transform.SetParent(tag.transform, false);
            Set(locker, "priceText", price.GetComponent<ShopSlotPrice>());
            return trader;
        }

        /// <summary>A blacksmith's prefab at a room's point of interest (a <see cref="Blessings.WeaponUpgrader"/> or an
        /// <see cref="Blessings.UltimateUpgrader"/>, which open their windows, or a <see cref="Assets.Scripts.Shop.HandUpgrager"/>,
        /// which upgrades the primary hand for 100 coins a level and can be used again): a 1 x 1 trigger the player walks onto
        /// and acts on, its references to its own parts.</summary>
        public static GameObject Upgrader(Type type)
        {
            return AsAsset(() =>
            {
                var go = Engine.Prefab(type.Name, typeof(SpriteRenderer), typeof(HighlightedObject), typeof(ActionedObject), type);
                Trigger(go, 1f);
                var upgrader = go.GetComponent(type);
                if (type == typeof(Assets.Scripts.Shop.HandUpgrager))
                {
                    Set(upgrader, "isPrimary", true);
                    Set(upgrader, "pricePerLevel", 100);
                    Set(go.GetComponent<ActionedObject>(), "isOneTimeActive", false);
                    Set(upgrader, "ui", Child(go, "UI", typeof(Assets.Scripts.Shop.HandUpgraderUi)).GetComponent<Assets.Scripts.Shop.HandUpgraderUi>());
                }
                else
                {
                    Set(upgrader, "actionedObject", go.GetComponent<ActionedObject>());
                    Set(upgrader, "triggeredObject", go.GetComponent<HighlightedObject>());
                    Set(upgrader, "blacksmithSpriteRenderer", go.GetComponent<SpriteRenderer>());
                }
                return Engine.Load(go);
            });
        }

        /// <summary>The upgrade windows that a room's installer names, as their prefabs hold them: the weapon window's panel for
        /// each hand (its settings list: the primary hand's, then the secondary's), a child holding the parts the panel's settings
        /// name; the ultimate window's container of elements, and its element prefab's selection image as the element's child
        /// (the window finds the chosen element as the selected image's parent).</summary>
        public static void UpgradeWindows(Component sceneInstaller)
        {
            AsAsset(() =>
            {
                var weapon = (Component)Get(sceneInstaller, "upgradeWeaponWindow");
                var hands = (System.Collections.IList)Get(weapon, "weaponSettings");
                var type = hands.GetType().GetGenericArguments()[0];
                foreach (var hand in new[] { "Primary Hand", "Secondary Hand" })
                {
                    var panel = Child(weapon.gameObject, hand);
                    var settings = Activator.CreateInstance(type);
                    foreach (var f in type.GetFields())
                        f.SetValue(settings, f.Name == "parentObject" ? panel
                            : f.FieldType == typeof(GameObject) ? Child(panel, f.Name)
                            : f.FieldType == typeof(System.Collections.Generic.List<UnityEngine.UI.Image>)
                                ? new System.Collections.Generic.List<UnityEngine.UI.Image> { Child(panel, f.Name, typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>() }
                            : Child(panel, f.Name, f.FieldType).GetComponent(f.FieldType));
                    hands.Add(settings);
                    Engine.Load(panel);
                }
                var ultimate = (Component)Get(sceneInstaller, "upgradeUltimateWindow");
                Set(ultimate, "container", Child(ultimate.gameObject, "Elements").transform);
                var element = (Component)Get(ultimate, "elementPrefab");
                Set(element, "selectionImage", Engine.Load(Child(element.gameObject, "Selection", typeof(UISelectionImage))).GetComponent<UISelectionImage>());
            });
        }

        internal static Models.ArtifactSettings Artifact(string id, ArtifactItem.ItemRarity rarity, bool action, Type buff)
        {
            var settings = ScriptableObject.CreateInstance<Models.ArtifactSettings>();
            settings.name = id;
            Set(settings, "id", id);
            Set(settings, "nameKey", id);
            Set(settings, "rarity", rarity);
            Set(settings, "isAction", action);
            Set(settings, "buffs", new[] { new TypeReference(buff) });
            return Engine.Load(settings);
        }

        private static readonly Type[] Potions = { typeof(RandomChangeValueBuff), typeof(PositiveChangeValueBuff) };

        /// <summary>The game's buff classes (each a Buff&lt;,&gt;), as the buff storage's scan finds them.</summary>
        private static readonly Lazy<Type[]> BuffTypes = new Lazy<Type[]>(() => typeof(Startup).Assembly.GetTypes()
            .Where(t => !t.IsAbstract && !t.ContainsGenericParameters && IsBuff(t)).OrderBy(t => t.FullName).ToArray());

        private static bool IsBuff(Type t)
        {
            for (; t != null; t = t.BaseType)
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Buff<,>)) return true;
            return false;
        }
    }
}
