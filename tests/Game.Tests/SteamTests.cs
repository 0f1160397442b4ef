/*
 * Boots the game in a fresh data folder, sets Steam's signed-in flag and posts overlay-activated
 * callbacks to Steam. It then checks the FMOD music bus's pause flag and Time.timeScale. When
 * signed in, opening the overlay must stop both and closing it must restore them; when not signed
 * in, the overlay must change neither.
 */
using System.IO;
using FMODUnity;
using StandIn;
using Steamworks;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Steam, a sign-in service: only when signed in does its overlay pause the game's sound and time.</summary>
    public class SteamTests
    {
        private static bool MusicPaused()
        {
            // The paused flag comes back through the out argument.
            RuntimeManager.GetBus("bus:/MUSIC").getPaused(out var paused);
            return paused;
        }

        private static void Start(bool signedIn)
        {
            // A random folder under the temp path gives each test its own save data.
            Host.Program.Boot(Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName()));
            // The flag is set after boot but before any frame is stepped.
            SteamManager.SetInitializedForTests(signedIn);
            Engine.Step(2);
        }

        [Fact]
        public void TheOverlayPausesTheGameAndResumesItWhenSignedIn()
        {
            Start(signedIn: true);

            Callback<GameOverlayActivated_t>.Post(new GameOverlayActivated_t { m_bActive = 1 });
            Assert.True(MusicPaused());
            Assert.Equal(0f, Time.timeScale);

            // m_bActive 0 is the overlay closing: music resumes and timeScale goes back to 1.
            Callback<GameOverlayActivated_t>.Post(new GameOverlayActivated_t { m_bActive = 0 });
            Assert.False(MusicPaused());
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void NothingListensToSteamWhenNotSignedIn()
        {
            Start(signedIn: false);

            // The same callback as in the signed-in test, with no effect expected here.
            Callback<GameOverlayActivated_t>.Post(new GameOverlayActivated_t { m_bActive = 1 });

            Assert.False(MusicPaused());
            Assert.Equal(1f, Time.timeScale);
        }
    }
}
