using System.IO;
using Equipment;
using StandIn;
using UI.MiniMap;
using UI.Windows;
using UnityEngine;
using Utils;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>A location's description window, bound as the installers bind windows, and the full map that it makes when the
    /// scene has a map (the map asks for the window in turn).</summary>
    public class FullMapTests
    {
        [Fact]
        public void WithAMapInTheSceneTheDescriptionWindowMakesItsFullMap()
        {
            Host.Program.Boot(Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName()));
            Engine.Step(2);
            var scene = new DiContainer(ProjectContext.Instance.Container);
            var ui = Engine.Load(Engine.Prefab("UI", typeof(UIManager))).GetComponent<UIManager>();
            ui.ArtifactPanel.ShowMoreButton.gameObject.AddComponent<UISelectionImage>(); // as the UI prefab has it
            scene.Bind<UIManager>().FromInstance(ui);
            scene.Bind<MapGraphManager>().FromInstance(Engine.Load(Engine.Prefab("Map", typeof(MapGraphManager))).GetComponent<MapGraphManager>());
            new GameObject("Primary Hand", typeof(UIPrimaryHand));
            var window = Engine.Load(Engine.Prefab("DescriptionWindow", typeof(DescriptionWindow))).GetComponent<DescriptionWindow>();
            scene.BindWindow(window, new GameObject("Windows").transform);

            var made = scene.Resolve<DescriptionWindow>();

            Assert.NotNull(made.GetComponentInChildren<FullMapWidget>(true));
        }
    }
}
