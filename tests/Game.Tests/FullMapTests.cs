using System.Reflection;
using StandIn;
using UI.MiniMap;
using UI.Windows;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>A room's description window, opened by the player's inventory key, and the full map it shows: the fog of war
    /// lifted where the player has been.</summary>
    public class FullMapTests
    {
        [Fact]
        public void TheInventoryKeyOpensTheDescriptionWindowWhoseFullMapShowsWhereThePlayerHasBeen()
        {
            PlayerPlay.ToForest("Warrior");

            // Thirty frames after the key let the window open.
            PlayerPlay.Hold("Player/Inventory", 1);
            Engine.Step(30);

            var window = Object.FindObjectOfType<DescriptionWindow>();
            Assert.True(window.IsOpened);
            var map = window.GetComponentInChildren<FullMapWidget>(true);
            // Both the fog texture and the player marker are private fields, read by reflection.
            var fog = (Texture2D)((RawImage)typeof(FullMapWidget).GetField("fogOfWar", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(map)).texture;
            // The marker's anchored position times 3 gives the fog pixel: a marker at (10, 20)
            // reads pixel (30, 60).
            var marker = ((RectTransform)typeof(FullMapWidget).GetField("playerMarker", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(map)).anchoredPosition * 3;
            Assert.True(fog.GetPixel((int)marker.x, (int)marker.y).a > 0f);
            // Alpha above zero marks where the player has been. The far corner, never visited,
            // stays at zero.
            Assert.Equal(0f, fog.GetPixel(fog.width - 1, fog.height - 1).a);
        }
    }
}
