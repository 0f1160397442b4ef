/*
 * Wraps a fog particle system in Show and Hide methods that do nothing when repeated, tracked by
 * isShowed. The fog starts stopped in Awake and plays on Start only if isPlayOnStart is set.
 */
using UnityEngine;

namespace Custom
{
    public class Fog : MonoBehaviour
    {
        [SerializeField] private ParticleSystem fogParticles = default;
        [SerializeField] private bool isPlayOnStart = false;

        private bool isShowed = true;

        private void Awake()
        {
            isShowed = false;
            fogParticles.Stop();
        }

        private void Start()
        {
            if (isPlayOnStart)
            {
                Show();
            }
        }

        /// <summary>
        /// Disabling stops the particles but leaves isShowed as it was, so after re-enabling, Show
        /// returns early until Hide is called.
        /// </summary>
        private void OnDisable()
        {
            fogParticles.Stop();
        }

        public void Show()
        {
            if (isShowed)
            {
                return;
            }
            
            fogParticles.Play();
            isShowed = true;
        }

        public void Hide()
        {
            if (!isShowed)
            {
                return;
            }

            fogParticles.Stop();
            isShowed = false;
        }
    }
}
