// Stand-in for Unity's video and playables API (plain): players and directors hold their asset and play state;
// nothing plays.
namespace UnityEngine.Video
{
    public partial class VideoClip : Object { }

    public partial class VideoPlayer : Behaviour
    {
        public VideoClip clip { get; set; }
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public abstract partial class PlayableAsset : ScriptableObject { }

    public partial class PlayableDirector : Behaviour
    {
        public PlayableAsset playableAsset { get; set; }
        public PlayState state { get; private set; }
        public void Play() => state = PlayState.Playing;
        public void Stop() => state = PlayState.Paused;
    }
}
