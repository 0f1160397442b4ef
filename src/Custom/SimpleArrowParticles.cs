using UnityEngine;

namespace Custom
{
    /// <summary>The particles that a projectile carries along: the trail plays while it flies, stops when it lands, and
    /// the hit burst plays on a hit.</summary>
    public class SimpleArrowParticles : MonoBehaviour
    {
        [SerializeField] private ParticleSystem flyParticles;
        [SerializeField] private ParticleSystem hitParticles;

        /// <summary>
        /// The trail restarts on every enable, so a reused projectile plays it again. Either
        /// particle system may be left unassigned.
        /// </summary>
        private void OnEnable()
        {
            if (flyParticles != null) flyParticles.Play();
        }

        public void Stop()
        {
            if (flyParticles != null) flyParticles.Stop();
        }

        public void Hit()
        {
            if (hitParticles != null) hitParticles.Play();
        }
    }
}
