using System.IO;
using System.Linq;
using Managers;
using Player;
using StandIn;
using UniRx;
using UI.Windows;
using UnityEngine;
using UnityEngine.InputSystem;
using Zenject;

namespace Game.Tests
{
    /// <summary>The players' tests' common path: a new game with the class given, the hub, the location choice and the forest's
    /// first room; the keys a player holds there.</summary>
    public static class PlayerPlay
    {
        public static PlayerStateBehaviour ToForest(string playerClass, string dataFolder = null)
        {
            // A new random folder under the temp path unless one is given, so each test starts
            // with no saves; a test that passes its own folder can boot on it again later.
            Host.Program.Boot(dataFolder ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName()));
            Engine.Step(2);
            var settings = ProjectContext.Instance.Container.Resolve<PlayersSettings>();
            // Single throws if no available player, or more than one, has a class of that name.
            settings.ChangeDefaultPlayer(settings.AvailablePlayers.Single(p => p.GetType().Name == playerClass));
            Object.FindObjectOfType<SceneContext>().Container.Resolve<SavesWindowPresenter>().Open();
            Engine.Step(3);
            ChooseSlot1();
            Object.FindObjectOfType<SceneContext>().Container.Resolve<SelectLocationWindowPresenter>().Open();
            Engine.Step(5);
            Object.FindObjectOfType<SelectLocationWindow>().Play();
            Engine.Step(5);
            // the room is laid: only one boar stays, so that no other enemy comes at the player while a test runs
            foreach (var enemy in Object.FindObjectsOfType<EnemyStateBehaviour>().Where(e => e != Object.FindObjectOfType<Boar>())) enemy.gameObject.SetActive(false);
            Engine.Step(195);
            return Player;
        }

        /// <summary>Save slot 1 chosen in the open saves window: its game (a new one or the one saved there) in the hub; a new game's
        /// opening cutscene skipped as a player does it (a press offers the skip, a second press skips it).</summary>
        internal static void ChooseSlot1()
        {
            var opening = false;
            // The listener is set before the click so the cutscene's show is not missed; a slot
            // with a saved game shows no opening, so nothing is skipped.
            ProjectContext.Instance.Container.Resolve<CutsceneManager>().onShowCutscene.Where(id => id == StoryKeyStorage.VideoKeys.FirstVideo).Subscribe(_ => opening = true);
            Ui.Click(Object.FindObjectsOfType<SaveSlotUI>().Single(s => s.SlotId == 1).Button.gameObject);
            Engine.Step(200);
            if (opening) SkipCutscene();
        }

        /// <summary>The cutscene shown, skipped as a player does it: a press offers the skip, a second press skips it.</summary>
        internal static void SkipCutscene()
        {
            var apply = ProjectContext.Instance.Container.Resolve<PlayerInput>().UI.Apply;
            StandIn.Input.Tap(apply);
            // The first press only offers the skip; 60 frames pass before the second press takes
            // it.
            Engine.Step(60);
            StandIn.Input.Tap(apply);
            Engine.Step(5);
        }

        public static PlayerStateBehaviour Player => ProjectContext.Instance.Container.Resolve<PlayersManager>().Player;

        /// <summary>Holds the player's action (e.g. "Player/Attack") for the frames given, then lets it go.</summary>
        public static void Hold(string action, int frames)
        {
            var key = ProjectContext.Instance.Container.Resolve<PlayerInput>().FindAction(action);
            StandIn.Input.Press(key);
            Engine.Step(frames);
            StandIn.Input.Release(key);
        }

        /// <summary>The room's enemy nearest the player, brought to stand at the distance given where the player aims.</summary>
        public static Boar EnemyAhead(float distance)
        {
            var player = Player.transform.position;
            // The offset lies along the aim; for a direction of (3, 4) and a distance of 4 it is
            // (2.4, 3.2).
            var offset = Player.TargetManager.Direction.Value.normalized * distance;
            // Only living boars are taken; First throws when none is left alive.
            var enemy = Object.FindObjectsOfType<Boar>().Where(e => e.StatsManager.Health.Value > 0) // a boar comes at the player rather than away
                .OrderBy(e => Vector2.Distance(e.transform.position, player)).First();
            // The offset's z is 0, so the boar takes the player's depth.
            enemy.transform.position = player + (Vector3)offset;
            return enemy;
        }
    }
}
