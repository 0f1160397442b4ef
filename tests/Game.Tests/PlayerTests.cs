/*
 * Starts a new game from a fresh data folder by opening the saves window and clicking save slot 1,
 * then checks the hub's player. Its type must match the settings' default player, its primary
 * weapon view must be a WeaponView and its health must be positive. The game must also have thrown
 * no exception from the player's own component code.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Managers;
using Player;
using StandIn;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>The player as the hub makes it from its class's prefab: its camp spawns the default class in a new game.</summary>
    public class PlayerTests
    {
        [Fact]
        public void ANewGameOnTheBeachSpawnsTheDefaultClassWithItsWeaponAndHealth()
        {
            Host.Program.Boot(Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName()));
            Engine.Step(2);
            Object.FindObjectOfType<SceneContext>().Container.Resolve<SavesWindowPresenter>().Open();
            Ui.Click(Object.FindObjectsOfType<SaveSlotUI>().Single(s => s.SlotId == 1).Button.gameObject);
            Engine.Step(5);

            var player = ProjectContext.Instance.Container.Resolve<PlayersManager>().Player;
            // The set holds each component type on the player, children included (inactive ones
            // too), and every base type up to but not including MonoBehaviour; Own also accepts a
            // nested type when any enclosing type is in the set.
            var own = new HashSet<System.Type>();
            foreach (var c in player.GetComponentsInChildren<MonoBehaviour>(true))
                for (var t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType) own.Add(t);
            bool Own(System.Type t) => t != null && (own.Contains(t) || Own(t.DeclaringType));
            Assert.Equal(ProjectContext.Instance.Container.Resolve<PlayersSettings>().DefaultPlayer.GetType(), player.GetType());
            Assert.IsType<WeaponView>(player.Inventory.PrimaryWeaponView.Value);
            Assert.True(player.StatsManagerPlayer.Health.Value > 0);
            // GetMethod can be null, and Own(null) is false, so such frames never fail the test;
            // exceptions raised only outside the player's types are ignored.
            Assert.DoesNotContain(Engine.Exceptions, e => new StackTrace(e).GetFrames().Any(f => Own(f.GetMethod()?.DeclaringType)));
        }
    }
}
