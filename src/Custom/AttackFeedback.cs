/*
 * Gives an object a hit reaction when its trigger collider is touched by an object named Attack
 * Point. Tinted particles and a splash spawn at the contact point, and a stone or wood hit sound
 * plays. A DOTween sequence then briefly pushes and tilts the object away from the hitter before
 * snapping it back. Start wires the trigger to Feedback, which ignores new hits while the previous
 * sequence is still running.
 */
using DG.Tweening;
using Managers;
using Models;
using UnityEngine;
using UnityEngine.PlayerLoop;
using UniRx;
using UniRx.Triggers;
using Zenject;

namespace Custom
{
    [RequireComponent(typeof(Collider2D))]
    public class AttackFeedback : MonoBehaviour
    {
        [SerializeField] private float animationDuration = 0.1f;
        [SerializeField] private float positionPower;
        [SerializeField] private float rotationPower;
        [SerializeField] private Collider2D collider;
        [SerializeField] private FeedbackSound feedbackSound;
        [SerializeField] private Color particlesColor;

        private const string AttackPointName = "Attack Point";

        private Sequence feedbackSequence;
        private HitParticles.Pool hitPool;
        private HitSplash.Pool splashPool;
        private AudioManagerFmod audioManager;

        [Inject]
        private void Init(HitParticles.Pool hitPool, HitSplash.Pool splashPool, AudioManagerFmod audioManager)
        {
            this.hitPool = hitPool;
            this.splashPool = splashPool;
            this.audioManager = audioManager;
        }

        private void Start()
        {
            collider.OnTriggerEnter2DAsObservable().Subscribe(x =>
            {
                if (x.gameObject.name == AttackPointName)
                {
                    // The contact is the point on the attacker's collider nearest this object's
                    // pivot. The Vector2 cast drops its z.
                    var point = (Vector2) x.ClosestPoint(transform.position);
                    Feedback(x.transform.position, point);
                }
            }).AddTo(this);
        }

        public void Feedback(Vector3 position, Vector3 contact)
        {
            // A running sequence means the object is still displaced, so a hit during it gets no
            // particles, sound or motion.
            if (feedbackSequence != null && feedbackSequence.IsActive())
            {
                return;
            }

            var particles = hitPool.Spawn(contact, transform);
            var main = particles.Particles.main;
            main.startColor = new ParticleSystem.MinMaxGradient(particlesColor);

            var splash = splashPool.Spawn(contact);

            switch (feedbackSound)
            {
                case FeedbackSound.Stone:
                    audioManager.Play(new FmodAudioData("SFX/StoneSwordHit", transform, null, 0, true, true));
                    break;
                case FeedbackSound.Wood:
                    audioManager.Play(new FmodAudioData("SFX/WoodSwordHit", transform, null, 0, true, true));
                    break;
                default:
                    // Fallback to the default wood effect in case the enum value gets messed up
                    audioManager.Play(new FmodAudioData("SFX/WoodSwordHit", transform, null, 0, true, true));
                    break;
            }

            var direction = (position - transform.position).normalized;

            var startPosition = transform.position;
            // The offset point lies positionPower units from the start, on the side away from the
            // hitter. With the hitter to the right and positionPower 0.2, it is 0.2 units to the
            // left.
            var startPositionOffset = transform.position - (direction * positionPower);

            feedbackSequence = DOTween.Sequence();
            if (positionPower != 0)
            {
                feedbackSequence
                    .Join(transform.DOMove(startPositionOffset, animationDuration).SetEase(Ease.OutSine))
                    .Append(transform.DOMove(startPosition, animationDuration).SetEase(Ease.OutSine));
            }

            var startRotation = transform.rotation.eulerAngles;
            var rotation = startRotation;
            
            // The tilt sign depends on which side the hitter is on. At or right of the contact
            // gives +rotationPower degrees about z, and left gives the negative. The z angle is
            // set outright, not added to the starting angle.
            if (position.x >= contact.x)
            {
                rotation.z = rotationPower;
            }
            else
            {
                rotation.z = -rotationPower;
            }

            if (rotationPower != 0)
            {
                // Join starts the tilt together with the last tween added. When the push ran, the
                // tilt therefore overlaps the move back, and the untilt is appended after it.
                feedbackSequence
                    .Join(transform.DORotate(rotation, animationDuration).SetEase(Ease.OutSine))
                    .Append(transform.DORotate(startRotation, animationDuration).SetEase(Ease.OutSine));
            }

            feedbackSequence
                .AppendCallback(() =>
                {
                    // Snapping to the stored pose at the end clears any leftover from easing, so
                    // the next hit starts from the same place.
                    transform.position = startPosition;
                    transform.rotation = Quaternion.Euler(startRotation);
                });
        }

        public enum FeedbackSound
        {
            Stone,
            Wood
        }

        private void OnValidate()
        {
            if (collider == null)
            {
                collider = GetComponent<Collider2D>();
            }
        }
    }
}
