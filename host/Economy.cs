using System;
using System.Linq;
using System.Reflection;
using Buffs;
using StandIn;
using TypeReferences;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Issue 14's game data, as the project's asset and prefab files hold it: the artifacts that Addressables loads, the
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
            bool was = Engine.CreatingAssets;
            Engine.CreatingAssets = true;
            try { if (image.GetComponent<UI.Custom.CustomSelectable>() == null) Engine.Load(image.AddComponent<UI.Custom.CustomSelectable>()); }
            finally { Engine.CreatingAssets = was; }

            foreach (var (field, buff) in new[] { ("artifactItem", (Type)null), ("potion", typeof(RandomChangeValueBuff)), ("positivePotion", typeof(PositiveChangeValueBuff)) })
            {
                var f = sceneInstaller.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic);
                if (f == null) continue;
                var prefab = Engine.Prefab(f.FieldType.Name, typeof(SpriteRenderer), typeof(HighlightedObject), typeof(ActionedObject), f.FieldType, typeof(BoxCollider2D));
                var box = prefab.GetComponent<BoxCollider2D>();
                box.isTrigger = true;
                box.size = Vector2.one;
                var item = (ArtifactItem)prefab.GetComponent(f.FieldType);
                Set(item, "spriteRenderer", prefab.GetComponent<SpriteRenderer>());
                if (buff != null) item.SetSettings(Artifact(buff.Name, ArtifactItem.ItemRarity.Common, false, buff));
                f.SetValue(sceneInstaller, Engine.Load(prefab).GetComponent(f.FieldType));
            }
        }

        private static Models.ArtifactSettings Artifact(string id, ArtifactItem.ItemRarity rarity, bool action, Type buff)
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

        private static object Get(object target, string field)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (f != null) return f.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>Sets a serialized field (declared on the type or a base type), as the asset or prefab file would.</summary>
        private static void Set(object target, string field, object value)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(target, value); return; }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }
    }
}
