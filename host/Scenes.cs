using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using Zenject;

namespace Host
{
    /// <summary>
    /// The build's scene list: each scene's name and the root objects it holds. Unity keeps these in scene files and
    /// prefabs that this project doesn't have, so the roots are made here from the game's classes, found by name, and
    /// the serialized references between them are set as the scene would set them; every other serialized reference
    /// gets a blank placeholder (StandIn.Engine.Load). A root whose classes are not in the build yet is reported.
    /// </summary>
    public static partial class Scenes
    {
        public const string First = "Startup";

        public static void Register()
        {
            Engine.RegisterScene(First, () => Root(First, "Startup", "Startup"));
            Engine.RegisterScene("StartGame", () =>
            {
                var startGame = Root("StartGame", "StartGame", "StartGame");
                var context = Root("StartGame", "SceneContext", typeof(SceneContext).FullName, "StartGameInstaller");
                var ui = Root("StartGame", "UI", typeof(Canvas).FullName);
                var brokenSaves = Root("StartGame", "BrokenSavesWindow", "BrokenSavesWindow");
                if (startGame == null || context == null || brokenSaves == null) return;
                brokenSaves.transform.SetParent(ui.transform, false);
                brokenSaves.SetActive(false);
                foreach (var button in new[] { "ContinueButton", "CancelButton" })
                    Set(brokenSaves.GetComponent(GameType("BrokenSavesWindow")), button, Child(brokenSaves, button, typeof(UnityEngine.UI.Button)).GetComponent<UnityEngine.UI.Button>());
                var installer = context.GetComponent(GameType("StartGameInstaller"));
                Set(installer, "startGame", startGame.GetComponent(GameType("StartGame")));
                Set(installer, "uiParent", ui.transform);
                var savesWindow = (Component)Get(installer, "savesWindow");
                Set(savesWindow, "slotUI", SaveSlot());
                Set(savesWindow, "slotsParent", savesWindow.transform);
                // These windows' prefabs are saved inactive: their presenters close and apply a window that is active when they
                // subscribe, which these can't do before they are opened; the menu is opened once the saves are loaded whole
                // (BrokenSavesWindowPresenter). The saves window is active (slots made at once).
                var closed = new[] { ("menuWindow", "MenuWindow"), ("settingsWindow", "SettingsWindow"), ("deleteSaveWindow", "DeleteSaveWindow"), ("exitWindow", "ExitWindow") };
                foreach (var (field, type) in closed)
                {
                    var window = Engine.Prefab(type, GameType(type));
                    window.SetActive(false);
                    Set(installer, field, Engine.Load(window).GetComponent(GameType(type)));
                }
                // The windows that the menu, the saves, the settings and the exit window open as they close themselves are not single
                // (the closing one still counts as open then).
                foreach (var field in new[] { "menuWindow", "savesWindow", "settingsWindow", "exitWindow", "deleteSaveWindow" })
                    Set(Get(installer, field), "<IsSingle>k__BackingField", false);
                // The menu scene's windows pause nothing (there is no play to pause; a new game leaves the menu with a slot's window open).
                foreach (var field in new[] { "menuWindow", "savesWindow", "settingsWindow", "deleteSaveWindow", "exitWindow" })
                    Set(Get(installer, field), "<IsPausing>k__BackingField", false);
                var menu = Get(installer, "menuWindow");
                WindowButton(menu, "startGame", "StartGame");
                WindowButton(menu, "settings", "Settings");
                WindowButton(menu, "exit", "Exit");
                WindowButton(Get(installer, "exitWindow"), "exitButton", "Exit");
                WindowButton(Get(installer, "exitWindow"), "backButton", "Back");
                WindowButton(Get(installer, "deleteSaveWindow"), "deleteButton", null); // the window hands these clicks on itself
                WindowButton(Get(installer, "deleteSaveWindow"), "cancelButton", null);
                SettingsControls(Get(installer, "settingsWindow"));
            });
            Engine.RegisterScene("BeachLocation", () => Hub("BeachLocation", false));
            foreach (var b in new[] { "ForestBase", "SwampBase", "WastelandBase" }) Engine.RegisterScene(b, () => Hub(b, true));
            RegisterLocations();
        }

        /// <summary>
        /// The hub (BeachLocation) and the bases: the scene context with the hub's installers, the UI, the camera rig, and the
        /// hub's managers. In the hub the player is placed by the characters' camp, so HubManager doesn't move one.
        /// </summary>
        private static void Hub(string scene, bool isBase)
        {
            var context = Root(scene, "SceneContext", typeof(SceneContext).FullName, "Hub.HubInstaller", "Architecture.Common.PoolInstaller");
            var hub = isBase ? Root(scene, "HubManager", "Hub.HubManager")
                : Root(scene, "HubManager", "Hub.HubManager", "Custom.BeachLocation", "Hub.HubCharactersCamp");
            if (!isBase) SlotCutscene(hub, Root(scene, "Slot Count Cutscene", "SlotCountCutsceneStarter")); // the camp asks it whether its cutscene runs
            var ui = Ui(scene);
            var camera = CameraRig(scene);
            // The location choice: a spot the player walks onto and acts on (ActionedObject), which opens SelectLocationWindow.
            var opener = Root(scene, "Location Choice", "HighlightedObject", "ActionedObject", "SelectLocationWindowOpener");
            if (opener != null) opener.transform.position = new Vector3(3f, 0f, 0f);
            Trigger(opener, 1f);
            var exit = Root(scene, "Exit", "HighlightedObject", "Hub.HubExit");
            if (exit != null) exit.transform.position = new Vector3(-3f, 0f, 0f);
            Trigger(exit, 1f);
            Root(scene, "SpawnPoints", "SpawnPointsContainer");
            Root(scene, "Weather", "WeatherManager", "RainController", "SnowController");
            if (context == null || ui == null || hub == null) return;
            ScenePools(context);
            Set(hub.GetComponent(GameType("Hub.HubManager")), "isSetPosition", isBase);
            var installer = context.GetComponent(GameType("Hub.HubInstaller"));
            ClosedWindows(installer);
            Economy.Items(installer, ui);
            if (!isBase) Economy.Hub(installer);
            if (isBase) Base(scene, installer);
            if (!isBase) OpenerCutscene(scene);
            if (!isBase) TrainingCorner(scene, context, opener, installer);
            WindowButton(Get(installer, "selectLocationWindow"), "applyButton", "Play");
            PauseWindow(installer);
            SettingsControls(Get(installer, "settingsWindow"));
            if (exit != null) Set(exit.GetComponent(GameType("Hub.HubExit")), "highlightedObject", exit.GetComponent(GameType("HighlightedObject")));
            Set(installer, "windowsParent", ui.transform);
            Set(installer, "demoWindowParent", ui.transform);
            QuestPanel(installer, ui);
            Set(installer, "targetGroup", camera.GetComponentInChildren(typeof(Cinemachine.CinemachineTargetGroup), true));
        }

        /// <summary>The windows' prefabs that an installer names: each saved closed (inactive) until its presenter opens it.</summary>
        private static void ClosedWindows(Component installer)
        {
            foreach (var f in installer.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
            {
                if (!GameType("UI.Windows.Window").IsAssignableFrom(f.FieldType) && !typeof(ProjectWindow).IsAssignableFrom(f.FieldType) || f.FieldType.IsAbstract) continue;
                var window = Engine.Prefab(f.Name, f.FieldType);
                window.SetActive(false);
                f.SetValue(installer, Engine.Load(window).GetComponent(f.FieldType));
            }
        }

        /// <summary>A window prefab's button, as its prefab file holds it: a child (the field of that name points at it, where the
        /// window has one) whose click calls the window's method.</summary>
        private static void WindowButton(object window, string field, string method)
        {
            var owner = (Component)window;
            var button = WindowPart(window, field, typeof(UnityEngine.UI.Button));
            if (method != null) StandIn.Ui.AddPersistentListener(button.GetComponent<UnityEngine.UI.Button>().onClick, owner, method);
        }

        /// <summary>A window prefab's part (a slider, a toggle, a button) as a child the window's field of that name points at.</summary>
        private static GameObject WindowPart(object window, string field, Type component)
        {
            var owner = (Component)window;
            return AsAsset(() =>
            {
                var part = new GameObject(field, component);
                part.transform.SetParent(owner.transform, false);
                var f = owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                f?.SetValue(owner, f.FieldType == typeof(GameObject) ? (object)part : part.GetComponent(f.FieldType));
                return Engine.Load(part);
            });
        }

        /// <summary>The settings window's controls: the volumes' sliders in 20 steps of 5 %, the auto-aim toggle, the back button.</summary>
        private static void SettingsControls(object window)
        {
            foreach (var slider in new[] { "soundsSlider", "musicSlider" })
            {
                var s = WindowPart(window, slider, typeof(UnityEngine.UI.Slider)).GetComponent<UnityEngine.UI.Slider>();
                s.wholeNumbers = true;
                s.maxValue = 20;
            }
            WindowPart(window, "autoAimToggle", typeof(UnityEngine.UI.Toggle));
            WindowButton(window, "backButton", null);
            SettingsPanels(window);
        }

        /// <summary>
        /// The settings window's panels: the display panel (a resolution element made for each screen mode, the full-screen and
        /// v-sync toggles) and the input panel (a rebinding row for each button action of the Player map, on its keyboard-and-mouse
        /// binding of the game's input actions; reset-all and back), each closed until the window's button opens it; the gamepad
        /// scheme's and the language's panels, each a slider with the next and previous buttons.
        /// </summary>
        private static void SettingsPanels(object window)
        {
            WindowButton(window, "displaySettingsButton", null); // the window opens its panels itself
            WindowButton(window, "inputSettingsButton", null);
            var display = WindowPart(window, "displaySettingsWindow", GameType("Custom.DisplaySettingsWindow")).GetComponent(GameType("Custom.DisplaySettingsWindow"));
            Set(display, "settingsWindow", window);
            var content = WindowPart(display, "container", typeof(RectTransform));
            WindowPart(display, "resolutionsScrollRect", typeof(UnityEngine.UI.ScrollRect)).GetComponent<UnityEngine.UI.ScrollRect>().content = (RectTransform)content.transform;
            Set(display, "firstSelected", WindowPart(display, "fullScreenToggle", typeof(UnityEngine.UI.Toggle)));
            WindowPart(display, "vSyncToggle", typeof(UnityEngine.UI.Toggle));
            var element = Engine.Prefab("Resolution", GameType("UI.Elements.UIResolutionElement"));
            WindowPart(element.GetComponent(GameType("UI.Elements.UIResolutionElement")), "text", typeof(TMPro.TextMeshProUGUI));
            Set(display, "resolutionElementPrefab", Engine.Load(element).GetComponent(GameType("UI.Elements.UIResolutionElement")));
            display.gameObject.SetActive(false);

            var input = WindowPart(window, "inputSettingsWindow", GameType("Custom.InputSettingsWindow")).GetComponent(GameType("Custom.InputSettingsWindow"));
            Set(input, "settingsWindow", window);
            WindowButton(input, "resetAllButton", null);
            WindowButton(input, "backButton", null);
            var rows = WindowPart(input, "buttonsContainer", typeof(RectTransform));
            WithProjectInput(playerInput =>
            {
                foreach (var action in playerInput.Player.Get().actions.Where(a => a.type == UnityEngine.InputSystem.InputActionType.Button))
                {
                    var row = AsAsset(() => Child(rows, action.name, typeof(UnityEngine.InputSystem.Samples.RebindUI.RebindActionUI)));
                    var rebind = row.GetComponent<UnityEngine.InputSystem.Samples.RebindUI.RebindActionUI>();
                    rebind.actionReference = UnityEngine.InputSystem.InputActionReference.Create(action);
                    rebind.bindingId = action.bindings.First(b => b.groups == "Keyboard and mouse").id.ToString();
                    if (rows.transform.childCount == 1) Set(input, "firstSelected", row);
                }
            });
            input.gameObject.SetActive(false);

            foreach (var (panel, view, next, previous) in new[] { ("GamepadPanel", "gamepadView", "nextGamepad", "prevGamepad"), ("LanguagePanel", "languageView", "nextLanguage", "prevLanguage") })
            {
                var part = WindowPart(window, panel, GameType(panel)).GetComponent(GameType(panel));
                if (panel == "GamepadPanel") Set(part, "settingsWindow", window);
                WindowPart(part, view, typeof(TMPro.TextMeshProUGUI));
                WindowPart(part, "slider", typeof(UnityEngine.UI.Slider)).GetComponent<UnityEngine.UI.Slider>().wholeNumbers = true;
                WindowButton(part, next, null);
                WindowButton(part, previous, null);
            }
        }

        /// <summary>Acts with the game's input actions (the project context's PlayerInput, which the scene file's action references
        /// name): at once in a scene loaded after the project context is made, else as the scene becomes active, just before its
        /// scene context makes the project context.</summary>
        private static void WithProjectInput(Action<PlayerInput> act)
        {
            if (ProjectContext.HasInstance) { act(ProjectContext.Instance.Container.Resolve<PlayerInput>()); return; }
            UnityEngine.Events.UnityAction<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.Scene> once = null;
            once = (_, __) =>
            {
                UnityEngine.SceneManagement.SceneManager.activeSceneChanged -= once;
                act(ProjectContext.Instance.Container.Resolve<PlayerInput>());
            };
            UnityEngine.SceneManagement.SceneManager.activeSceneChanged += once;
        }

        /// <summary>A trigger the player walks into: a box collider of the given size on the object.</summary>
        internal static void Trigger(GameObject go, float size)
        {
            if (go == null) return;
            var box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(size, size);
        }

        /// <summary>The UI canvas of a location: UIManager with the children it finds by name, the stick and the health bar.</summary>
        private static GameObject Ui(string scene)
        {
            var ui = Root(scene, "UI", typeof(Canvas).FullName, typeof(AudioSource).FullName, "UIManager");
            if (ui == null) return null;
            Child(ui, "Overlap Panel", typeof(UnityEngine.UI.Image));
            Child(ui, "Overlap Panel/[PANELS]");
            Child(ui, "Overlap Panel/[NAVIGATION]");
            Child(ui, "Artifact Action Image", typeof(UnityEngine.UI.Image));
            Child(ui, "Artifact Action Image/Background", typeof(UnityEngine.UI.Image));
            Child(ui, "Interaction Button", typeof(UnityEngine.UI.Button));
            Child(ui, "Skip Button", typeof(UnityEngine.UI.Button));
            Child(ui, "Left Stick", GameType("LeftStick"));
            Child(ui, "Left Stick/Back Stick", typeof(UnityEngine.UI.Image));
            Child(ui, "Left Stick/Front Stick", typeof(UnityEngine.UI.Image));
            Child(ui, "Health Slider", typeof(UnityEngine.UI.Slider), GameType("HealthSlider"));
            Set(ui.GetComponent(GameType("UIManager")), "equipment", Child(ui, "Equipment", GameType("Equipment.UIEquipment")).GetComponent(GameType("Equipment.UIEquipment")));
            var hand = Child(ui, "Equipment/Primary Hand", GameType("Equipment.UIPrimaryHand"));
            Set(hand.GetComponent(GameType("Equipment.UIPrimaryHand")), "equipInfo", Child(hand, "Equip Info", GameType("UI.PopUp.EquipInfoUi")).GetComponent(GameType("UI.PopUp.EquipInfoUi")));
            var panel = Child(ui, "Artifact Panel", GameType("ArtifactPanel")).GetComponent(GameType("ArtifactPanel"));
            Set(ui.GetComponent(GameType("UIManager")), "artifactPanel", panel);
            Engine.Load(ui);
            AddTo(Get(panel, "showMoreButton"), GameType("UISelectionImage"));
            return ui;
        }

        /// <summary>Adds components to the object that a serialized reference points at, as the prefab holds them.</summary>
        private static void AddTo(object reference, params Type[] components)
        {
            var go = ((Component)reference).gameObject;
            foreach (var c in components) if (go.GetComponent(c) == null) Engine.Load(go.AddComponent(c));
        }

        /// <summary>The camera rig: the virtual camera that CameraManager drives, its confiner's shape and the target group.</summary>
        private static GameObject CameraRig(string scene)
        {
            var rig = Root(scene, "Camera", typeof(Camera).FullName, typeof(Cinemachine.CinemachineVirtualCamera).FullName,
                typeof(Cinemachine.CinemachineConfiner).FullName, "CameraManager");
            Child(rig, "Bounding Shape", GameType("BoundingShapeContainer"), typeof(PolygonCollider2D));
            Child(rig, "Target Group", typeof(Cinemachine.CinemachineTargetGroup));
            return Engine.Load(rig);
        }

        /// <summary>Makes the named child (and the path's missing parents) with the components given.</summary>
        internal static GameObject Child(GameObject parent, string path, params Type[] components)
        {
            var t = parent.transform;
            foreach (var part in path.Split('/'))
            {
                var next = t.Find(part);
                if (next == null) (next = new GameObject(part).transform).SetParent(t, false);
                t = next;
            }
            foreach (var c in components) if (c != null && t.gameObject.GetComponent(c) == null) t.gameObject.AddComponent(c);
            return t.gameObject;
        }

        /// <summary>
        /// Makes the program's one ProjectContext, as the player does from Resources/ProjectContext before the first scene
        /// context: a prefab holding the project's installer and the components that it finds in its own hierarchy.
        /// </summary>
        public static void MakeProjectContext()
        {
            var prefab = Prefab("ProjectContext", typeof(ProjectContext).FullName, "Custom.ProjectInstaller", "Architecture.Common.PoolInstaller",
                "Architecture.GameManager", "FPSDisplay", "SettingsManager", "SOLLALIO.Common.ErrorReporter");
            AsAsset(() => new GameObject("EventSystem", typeof(EventSystem), typeof(InputSystemUIInputModule)).transform.SetParent(prefab.transform, false));
            Languages(prefab);
            ProjectContext.Prefab = Engine.Load(prefab);
            GameData(prefab); // the instance is made when the first scene context asks for it (StartGame's), as in the player
        }

        private static GameObject Root(string scene, string name, params string[] componentTypes)
        {
            var types = Types(scene, name, componentTypes);
            return types == null ? null : Engine.Load(new GameObject(name, types));
        }

        private static GameObject Prefab(string name, params string[] componentTypes) =>
            Engine.Prefab(name, Types("ProjectContext", name, componentTypes) ?? new[] { typeof(ProjectContext) });

        private static Type[] Types(string scene, string name, string[] componentTypes)
        {
            var types = componentTypes.Select(n => (name: n, type: GameType(n) ?? typeof(ProjectContext).Assembly.GetType(n))).ToList();
            var missing = types.Where(t => t.type == null).Select(t => t.name).ToList();
            if (missing.Count == 0) return types.Select(t => t.type).ToArray();
            Console.WriteLine($"scene {scene}: {name} not in the build yet ({string.Join(", ", missing)})");
            return null;
        }

        /// <summary>
        /// The settings assets' references that a blank placeholder can't stand for (an abstract type): the player
        /// classes' prefabs (host/Players.cs).
        /// </summary>
        private static void GameData(GameObject projectContext)
        {
            var installer = projectContext.GetComponent(GameType("Custom.ProjectInstaller"));
            var players = installer == null ? null : Get(installer, "playersSettings");
            if (players == null) return;
            Players.Make((Player.PlayersSettings)players, (ScrObj.ModifiersSlotsSettings)Get(installer, "modifierSlotsSettings"));
            Players.Effects((ScrObj.EffectsSettings)Get(installer, "effectsSettings"));
            ClosedWindows(installer); // the ask window

            // The storages' contents, as their editor scan (a button in Unity's inspector) fills the assets from the game's classes.
            foreach (var f in installer.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                if (f.GetValue(installer) is ScriptableObject asset)
                {
                    asset.GetType().GetMethod("Scan", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, Type.EmptyTypes, null)?.Invoke(asset, null);
                    Engine.Load(asset); // the entries as the asset file holds them: their plain serialized fields made
                }

            DayCycle(installer);
            Economy.Make(installer);
            Quests(installer);
            Hints((ScrObj.HintsSettings)Get(installer, "hintsSettings"));
            Cutscenes((CutscenesStorage)Get(installer, "cutscenesStorage"));

            // Components that the installer's prefabs hold beside the one it names (the auto-save intervals are a guess: 1, 5, 15 minutes).
            var saveManager = (Component)Get(installer, "saveManager");
            var autoSaver = GameType("Architecture.AutoSaver");
            if (saveManager != null && autoSaver != null)
            {
                var saver = saveManager.gameObject.AddComponent(autoSaver);
                Set(saver, "saveManager", saveManager);
                Set(saver, "autoSaveIntervalShortest", 60);
                Set(saver, "autoSaveIntervalMid", 300);
                Set(saver, "autoSaveIntervalLongest", 900);
            }

            // The project's pooled prefabs (PoolInstaller binds a pool for each).
            var pools = projectContext.GetComponent(GameType("Architecture.Common.PoolInstaller"));
            var pooled = (System.Collections.IList)Get(pools, "poolableObjects");
            foreach (var type in ProjectPooled.Value)
            {
                var prefab = Engine.Prefab(type.Name, type);
                Players.DressPooled(prefab);
                pooled.Add(Engine.Load(prefab).GetComponent(type));
            }
        }

        /// <summary>The project's pooled classes: those named below and, in turn, those whose pools they inject themselves.</summary>
        private static readonly Lazy<HashSet<Type>> ProjectPooled = new Lazy<HashSet<Type>>(() =>
        {
            var set = new HashSet<Type>(PooledInProject.Select(GameType).Where(t => t != null));
            var todo = new Queue<Type>(set);
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            while (todo.Count > 0)
            {
                var t = todo.Dequeue();
                var used = t.GetFields(all).Select(f => f.FieldType)
                    .Concat(t.GetMethods(all).Concat<MethodBase>(t.GetConstructors(all)).SelectMany(m => m.GetParameters()).Select(p => p.ParameterType));
                foreach (var pool in used.Where(u => typeof(IMemoryPool).IsAssignableFrom(u) && u.DeclaringType != null && PooledTypes.Value.Contains(u.DeclaringType)))
                    if (set.Add(pool.DeclaringType)) todo.Enqueue(pool.DeclaringType);
            }
            return set;
        });

        /// <summary>A location's pooled prefabs: every game class with a nested pool that the project context doesn't pool.</summary>
        private static void ScenePools(GameObject context)
        {
            var pooled = (System.Collections.IList)Get(context.GetComponent(GameType("Architecture.Common.PoolInstaller")), "poolableObjects");
            foreach (var type in PooledTypes.Value.Where(t => !ProjectPooled.Value.Contains(t)))
            {
                var prefab = Engine.Prefab(type.Name, type);
                Players.DressPooled(prefab);
                pooled.Add(Engine.Load(prefab).GetComponent(type));
            }
        }

        private static readonly Lazy<Type[]> PooledTypes = new Lazy<Type[]>(() => typeof(Startup).Assembly.GetTypes()
            .Where(t => typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters &&
                        t.GetNestedTypes().Any(n => typeof(IMemoryPool).IsAssignableFrom(n)))
            .OrderBy(t => t.FullName).ToArray());

        private static readonly string[] PooledInProject = { "Cutscene", "StoryDialoguesUIView", "DialogueUI", "AOEBuffsRadiusView",
            // the effects' own pools: the project's EffectFactory makes the effects
            "Effects.EffectSpark", "Effects.EffectParticle", "Custom.CurseExplosionParticles", "DamageText",
            // the buffs' own pools (the potions' text, the artifacts' effects): the project's BuffFactory makes the buffs
            "PotionText", "ExplosionVFX", "FireBallAxle", "GhostEffect", "InvulnerabilityVFX", "IronTrap", "KoshcheiSwordArtifactVFX", "TotemFire",
            "MagnetBall", "OutpostArtifact", "PlayPushVFX", "PlayStunVFX", "Projectiles.Arrows.PlayerBatteringRam", "RestoringVFX" };

        /// <summary>The save slot prefab: the slot and the button a player clicks to choose it.</summary>
        private static Component SaveSlot()
        {
            var type = GameType("SaveSlotUI");
            var slot = Engine.Prefab("SaveSlot", type);
            AsAsset(() => new GameObject("Button", typeof(UnityEngine.UI.Button), GameType("UISelectionImage")).transform.SetParent(slot.transform, false));
            Engine.Load(slot);
            // The button's selection image tells the slot that it is selected or not (its events' listeners in the prefab).
            var image = slot.GetComponentInChildren(GameType("UISelectionImage"), true);
            StandIn.Ui.AddPersistentListener((UnityEngine.Events.UnityEventBase)Get(image, "OnImageSelect"), slot.GetComponent(type), "OnSelect");
            StandIn.Ui.AddPersistentListener((UnityEngine.Events.UnityEventBase)Get(image, "OnImageDeselect"), slot.GetComponent(type), "OnDeSelect");
            return slot.GetComponent(type);
        }

        /// <summary>Runs the given making of a prefab's parts: the objects made meanwhile are assets (outside every scene), as a
        /// prefab file's are.</summary>
        internal static T AsAsset<T>(Func<T> make)
        {
            bool was = Engine.CreatingAssets;
            Engine.CreatingAssets = true;
            try { return make(); }
            finally { Engine.CreatingAssets = was; }
        }

        internal static void AsAsset(Action make) => AsAsset(() => { make(); return 0; });

        internal static object Get(object target, string field) => Field(target, field).GetValue(target);

        /// <summary>Sets a serialized field, as the scene file would.</summary>
        internal static void Set(object target, string field, object value) => Field(target, field).SetValue(target, value);

        /// <summary>The serialized field of that name, the object's own or a base class's.</summary>
        private static FieldInfo Field(object target, string field)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            throw new MissingFieldException(target.GetType().FullName, field);
        }

        public static Type GameType(string fullName) => typeof(Startup).Assembly.GetType(fullName);
    }
}
