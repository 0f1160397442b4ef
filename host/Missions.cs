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
        /// run reaches the region's base, and the two kill quests (no IMainQuest, so never started by the quest manager); every
        /// quest's title key.</summary>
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
                main.Quests.Add(new TypeReferences.TypeReference(type));
            foreach (var settings in storage.Settings.Values.OfType<Quests.Settings>()) settings.LocalizatonKeyName = settings.ID + "/Title";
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
        /// the brownies to catch and the forge's stones to light, two rooms each, and Sirin's cage opened with the keys that two rooms'
        /// human enemies drop; the swamp's first the mermaid, who asks for an artifact, Kikimora, who exchanges two, and Polkan, whose
        /// waves are to be fought; the wasteland's first the firebird's grains to catch, Tugarin's ghost to lay and Viy's lever to pull in time.
        /// A quest's map input names what its stage's graph lays.</summary>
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
            var mermaid = (MermaidHolyWaterQuest.Settings)storage.GetSettings(typeof(MermaidHolyWaterQuest));
            mermaid.MapGraphInputId = "Mermaid";
            mermaid.Requested = 1;
            mermaid.ArtifactSettings = Economy.Artifact(nameof(HealOnChangeRoomBuff), ArtifactItem.ItemRarity.Common, false, typeof(HealOnChangeRoomBuff));
            var grains = (CatchGrainsQuest.Settings)storage.GetSettings(typeof(CatchGrainsQuest));
            grains.MapGraphInputId = "Sirin";
            grains.Requested = 3;
            grains.MinGrainRequested = 2;
            var tugarin = (HelpTugarinQuest.Settings)storage.GetSettings(typeof(HelpTugarinQuest));
            tugarin.MapGraphInputId = "Tugarin";
            tugarin.GhostCountRequested = 1;
            ((HelpViyQuest.Settings)storage.GetSettings(typeof(HelpViyQuest))).Timer = 60;
            ((YagaHealthQuest.Settings)storage.GetSettings(typeof(YagaHealthQuest))).HealthCount = 20; // the blood she asks for
            var polkan = (DefendPolkanQuest.Settings)storage.GetSettings(typeof(DefendPolkanQuest));
            polkan.MapGraphInputId = "Polkan";
            polkan.Requested = 2; // waves
            polkan.EnemiesInWaveCount = 2;
            polkan.EnemyPrefabs = (EnemyStateBehaviour[])Enemies("Slug", "Mole"); // the swamp's that come up out of their coming state on their own
            polkan.Radius = 6f;
            polkan.SafeRadius = 2f;
            polkan.WaveDelay = 30f;
            var kikimora = (ExchangeWithKikimoraQuest.Settings)storage.GetSettings(typeof(ExchangeWithKikimoraQuest));
            kikimora.MapGraphInputId = "Kikimora";
            kikimora.Requested = 1;
            kikimora.ArtifactsCount = 2;
            var sirin = (RescueSirinQuest.Settings)storage.GetSettings(typeof(RescueSirinQuest));
            sirin.MapGraphInputId = "Sirin Gate";
            sirin.Requested = 1;
            sirin.RequestedKeys = 2;
            sirin.QuestableKey = AsAsset(() => Engine.Load(SirinsKey())).GetComponent<QuestableKey>();
            storage.QuestSettingAssets = storage.QuestSettingAssets
                .Append(SideQuestSet(GameStage.Forest2, "ForestGeneration", typeof(CatchBrowniesQuest), typeof(IgniteForgeQuest), typeof(RescueSirinQuest)))
                .Append(SideQuestSet(GameStage.Swamp1, "SwampGeneration", typeof(MermaidHolyWaterQuest), typeof(ExchangeWithKikimoraQuest), typeof(DefendPolkanQuest)))
                .Append(SideQuestSet(GameStage.Wasteland1, "WastelandGeneration", typeof(CatchGrainsQuest), typeof(HelpTugarinQuest), typeof(HelpViyQuest)))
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
                    graph.Place("Sirin Gate", Engine.Load(Npc("Sirin Gate", typeof(SirinGate))));
                }
                if (scene == "SwampGeneration")
                {
                    graph.Place("Mermaid", Engine.Load(Npc("Mermaid", typeof(QuestableMermaid))));
                    graph.Place("Kikimora", Engine.Load(Npc("Kikimora", typeof(QuestableKikimora))));
                    graph.Place("Polkan", Polkan());
                }
                if (scene == "WastelandGeneration")
                {
                    graph.Place("Sirin", Sirin());
                    graph.Place("Tugarin", Engine.Load(Npc("Tugarin", typeof(QuestableTugarin))));
                    graph.Place("Ghost", TugarinsGhost());
                    graph.Place("Viy", Engine.Load(Npc("Viy", typeof(QuestableViy))));
                    graph.Place("Questable Lever", Engine.Load(Npc("Lever", typeof(QuestableLever))));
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

        /// <summary>Polkan stuck in the swamp: his two looks (in the swamp, free) as children, and the ground around him that his waves'
        /// enemies come up on: eight 1 x 1 triggers on the Environment layer tagged Respawn, 4 units around him.</summary>
        private static GameObject Polkan()
        {
            var polkan = Npc("Polkan", typeof(QuestablePolkan));
            var component = polkan.GetComponent<QuestablePolkan>();
            Set(component, "<QuestType>k__BackingField", new TypeReferences.TypeReference(typeof(DefendPolkanQuest)));
            Set(component, "polkanInSwamp", Child(polkan, "In Swamp"));
            Set(component, "polkanFree", Child(polkan, "Free"));
            for (int i = 0; i < 8; i++)
            {
                var tile = Child(polkan, "Ground " + i);
                tile.transform.localPosition = Quaternion.Euler(0f, 0f, i * 45f) * Vector3.right * 4f;
                tile.layer = LayerMask.NameToLayer("Environment");
                tile.tag = "Respawn";
                Trigger(tile, 1f);
            }
            return Engine.Load(polkan);
        }

        /// <summary>A key to Sirin's cage, dropped where a quest room's last human enemy dies: a 1 x 1 trigger the player acts on, with a
        /// body (linear drag 5, as the loot's) that its drop pushes.</summary>
        private static GameObject SirinsKey()
        {
            var key = Npc("Key", typeof(QuestableKey), typeof(Rigidbody2D));
            key.GetComponent<Rigidbody2D>().drag = 5f;
            return key;
        }

        /// <summary>A forge's stone: a 1 x 1 collider that the player's blows hit (a fire rune's blow lights it).</summary>
        private static GameObject Stone()
        {
            return Engine.Load(Engine.Prefab("Stone", typeof(BoxCollider2D), typeof(QuestableStone), typeof(Zenject.ZenAutoInjecter)));
        }

        /// <summary>A quest's character (or thing) that the player walks onto and acts on, as many times as the quest lets it: a 1 x 1
        /// trigger, injected as it is laid.</summary>
        private static GameObject Npc(string name, Type questable, params Type[] more)
        {
            var npc = Engine.Prefab(name, new[] { typeof(HighlightedObject), typeof(ActionedObject), questable, typeof(Zenject.ZenAutoInjecter) }.Concat(more).ToArray());
            Trigger(npc, 1f);
            Set(npc.GetComponent<ActionedObject>(), "isOneTimeActive", false);
            return npc;
        }

        /// <summary>The firebird (Sirin) of the wasteland: its own context (QuestableSirinInstaller) with the grains' pool, one shoot point
        /// 2 units below it, throwing each grain 1 unit on in 1 s; a grain catches a player within 1 unit of where it lands.</summary>
        private static GameObject Sirin()
        {
            var sirin = Npc("Sirin", typeof(QuestableSirinWasteland), typeof(Zenject.GameObjectContext), typeof(QuestableSirinInstaller));
            Child(sirin, "Projectiles");
            var point = Child(sirin, "Shoot Point");
            point.transform.localPosition = Vector3.down * 2f;
            var component = sirin.GetComponent<QuestableSirinWasteland>();
            Set(component, "grainShootPoints", new[] { point.transform });
            Set(component, "radiuses", new[] { 1f });
            var grain = Engine.Prefab("Grain", typeof(QuestableGrain), typeof(Projectiles.ProjectileConstructor.Flyers.ThrowableProjectileFly));
            var fly = grain.GetComponent<Projectiles.ProjectileConstructor.Flyers.ThrowableProjectileFly>();
            Set(fly, "flyTime", 1f);
            Set(fly, "gfx", Child(grain, "GFX", typeof(SpriteRenderer)).transform);
            Set(fly, "shadow", Child(grain, "Shadow", typeof(SpriteRenderer)).transform);
            Set(grain.GetComponent<QuestableGrain>(), "flyManager", fly);
            Set(grain.GetComponent<QuestableGrain>(), "radius", 1f);
            Set(sirin.GetComponent<QuestableSirinInstaller>(), "grainProjectile", Engine.Load(grain).GetComponent<QuestableGrain>());
            return Engine.Load(sirin);
        }

        /// <summary>Tugarin's ghost: an enemy (the wasteland's skeleton) that heals what it takes unless it burns, and wakes when the
        /// player comes within 4 units; its behaviour tree (LaidEnemyTree) configures it as it comes up.</summary>
        private static GameObject TugarinsGhost()
        {
            const string enemy = "Actors.Enemies.Wasteland.Skeleton";
            var ghost = Engine.Prefab("Pecheneg Ghost", EnemyComponents(GameType(enemy)).Append(typeof(TugarinsPechenegGhost)).Append(typeof(Zenject.ZenAutoInjecter)).Append(typeof(LaidEnemyTree)).ToArray());
            var component = ghost.GetComponent<TugarinsPechenegGhost>();
            Set(component, "stateBehaviour", ghost.GetComponent(GameType(enemy)));
            component.EffectKey = new TypeReferences.TypeReference(typeof(Effects.Concrete.FireEffect));
            Set(component, "activeTrigger", CircleTrigger(ghost, "Active Trigger", 4f));
            return Dress(ghost, enemy).gameObject;
        }

        private static Collider2D CircleTrigger(GameObject parent, string name, float radius)
        {
            var trigger = Child(parent, name, typeof(CircleCollider2D)).GetComponent<CircleCollider2D>();
            trigger.isTrigger = true;
            trigger.radius = radius;
            return trigger;
        }
    }

    /// <summary>
    /// Stands in for the behaviour tree of an enemy that a map graph lays (the trees are editor data this project doesn't hold): as
    /// the enemy comes up its states are configured (the tree's ConfigureStates task) and it stands idle, as the enemy factory does
    /// for the enemies it makes.
    /// </summary>
    internal class LaidEnemyTree : MonoBehaviour
    {
        private void Awake()
        {
            var enemy = GetComponent<EnemyStateBehaviour>();
            enemy.ConfigureStates();
            enemy.StateMachine.SetState(enemy.IdleStateDefault);
        }
    }
}
