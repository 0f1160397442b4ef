using FMOD.Studio;
using Managers;
using Models;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game's FMOD audio: sounds played from their data, test sounds muted, the music stopped.</summary>
    public class AudioTests
    {
        /// <summary>
        /// Each test starts from a reset engine.
        /// </summary>
        public AudioTests() => Engine.Reset();

        [Fact]
        public void TestSoundsPlayOnlyWhenEnabled()
        {
            var audio = new AudioManagerFmod();

            // Test sounds are off by default, so Play gives back an invalid instance.
            Assert.False(audio.Play(new FmodAudioData("Test/test_loop_2d")).isValid());

            audio.IsTestSoundsEnabled = true;
            Assert.True(audio.Play(new FmodAudioData("Test/test_loop_2d", isAutoRelease: false)).isValid());
        }
    }
}
