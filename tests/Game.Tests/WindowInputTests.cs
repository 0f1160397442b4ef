/*
 * Boots a fresh game for every test and resolves the player's input actions, the window input
 * manager and the screen fade from the project container. Each test taps or presses actions, steps
 * frames, then counts true Close events or reads Movement. One checks that a fade-in blocks input
 * until the fade-out has ended. Another checks that an Apply doing nothing, with no selection,
 * does not stop the next Apply from reaching the exit window.
 */
using System.IO;
using Custom;
using Modifiers;
using StandIn;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>The windows' input: the player's UI and movement actions reach WindowInputManager, except while the screen fades.</summary>
    public class WindowInputTests
    {
        private readonly PlayerInput input;
        private readonly WindowInputManager windows;
        private readonly TransitionsFade fade;

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own boot and folder.
        /// </summary>
        public WindowInputTests()
        {
            Host.Program.Boot(Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName()));
            Engine.Step(2);
            var container = ProjectContext.Instance.Container;
            input = container.Resolve<PlayerInput>();
            windows = container.Resolve<WindowInputManager>();
            fade = container.Resolve<TransitionsFade>();
        }

        [Fact]
        public void CloseAndMovementReachTheWindows()
        {
            int closes = 0;
            // Only true emissions are counted as closes.
            windows.Close.Where(x => x).Subscribe(_ => closes++);

            StandIn.Input.Tap(input.UI.Close);
            Engine.Step();
            StandIn.Input.Press(input.Player.Up);
            StandIn.Input.Press(input.Player.Right);
            Engine.Step();

            Assert.Equal(1, closes);
            // Up and right together are normalized to length 1, about (0.707, 0.707), not (1, 1).
            Assert.Equal(new Vector2(1f, 1f).normalized, windows.Movement.Value);
        }

        [Fact]
        public void InputIsIgnoredFromAFadeInUntilTheFadeOutEnds()
        {
            int closes = 0;
            windows.Close.Where(x => x).Subscribe(_ => closes++);

            fade.FadeIn();
            // A tap right after FadeIn must not count.
            StandIn.Input.Tap(input.UI.Close);
            Engine.Step();
            Assert.Equal(0, closes);

            fade.FadeOut();
            // One second of time is advanced so the fade-out has ended before the next tap.
            Engine.Advance(1f);
            StandIn.Input.Tap(input.UI.Close);
            Engine.Step();
            Assert.Equal(1, closes);
        }

        [Fact]
        public void ApplyStillReachesTheWindowsAfterAWindowFailedToApply()
        {
            Engine.Step(3); // the menu opens once the saves are loaded
            // Exiting from the menu opens the exit window used below.
            Object.FindObjectOfType<MenuWindow>().Exit();
            Engine.Step(3);
            var exit = Object.FindObjectOfType<ExitWindow>();
            // The selection the exit window made is kept to restore it after the empty apply.
            var back = EventSystem.current.currentSelectedGameObject;
            int applied = 0;
            exit.OnApplied.Subscribe(_ => applied++);

            EventSystem.current.SetSelectedGameObject(null); // with nothing selected the exit window's Apply does nothing
            StandIn.Input.Tap(input.UI.Apply);
            Engine.Step();
            // With the selection back, the second Apply must reach the window.
            EventSystem.current.SetSelectedGameObject(back);
            StandIn.Input.Tap(input.UI.Apply);
            Engine.Step();

            // The failed apply must not have thrown, and only the second one counts.
            Assert.Empty(Engine.Exceptions);
            Assert.Equal(1, applied);
        }
    }
}
