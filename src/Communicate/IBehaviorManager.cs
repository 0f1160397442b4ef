using UnityEngine;

namespace Communicate
{
    /// <summary>What another object may force on a communicating object's behaviour (its StateManager).</summary>
    public interface IBehaviorManager
    {
        /// <summary>
        /// audioData defaults to null and stunRange to 0.
        /// </summary>
        void Stun(Transform target, float force, float stunDuration, Models.FmodAudioData[] audioData = null, float stunRange = 0f);
        /// <summary>
        /// damageColor defaults to null and needRetreat to true.
        /// </summary>
        void Damage(Models.FmodAudioData audio, float duration, Color? damageColor = null, bool needRetreat = true);
    }
}
