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
        public AudioTests() => Engine.Reset();

        [Fact]
        public void ASoundStartsAndIsReleasedOnceItStops()
        {
            var audio = new AudioManagerFmod();
            var source = new GameObject("Archer").transform;

            var hit = audio.Play(new FmodAudioData("Actors/Enemies/Hitting", source));

            hit.getPlaybackState(out var state);
            Assert.Equal(PLAYBACK_STATE.PLAYING, state);
            hit.stop(STOP_MODE.ALLOWFADEOUT);
            Assert.False(hit.isValid());
        }

        [Fact]
        public void TestSoundsPlayOnlyWhenEnabled()
        {
            var audio = new AudioManagerFmod();

            Assert.False(audio.Play(new FmodAudioData("Test/test_loop_2d")).isValid());

            audio.IsTestSoundsEnabled = true;
            Assert.True(audio.Play(new FmodAudioData("Test/test_loop_2d", isAutoRelease: false)).isValid());
        }
    }
}
