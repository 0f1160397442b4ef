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
        public void ASoundStartsWithItsParametersAndPlaceAndIsReleased()
        {
            var audio = new AudioManagerFmod();
            var source = new GameObject("Archer").transform;
            source.position = new Vector3(3f, 4f, 0f);

            var hit = audio.Play(new FmodAudioData("Actors/Enemies/Hitting", source));

            hit.getPlaybackState(out var state);
            Assert.Equal(PLAYBACK_STATE.PLAYING, state);
            Assert.Equal(3f, hit.State.Attributes.position.x);
            Assert.True(hit.State.Released);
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
