/*
 * Plays a landing sound each time the referenced fly manager reports completion, choosing an FMOD
 * event path from soundType.
 */
using Managers;
using Models;
using UniRx;
using UnityEngine;
using Zenject;

namespace Projectiles.ProjectileConstructor
{
    public class ProjectilePlaySoundOnFlyComplete : MonoBehaviour
    {
        [SerializeField] private SoundType soundType;
        
        public enum SoundType
        {
            ExplodeBarrel,
            WoodenBarrel,
            Spike,
            Enemy
        }
        
        [SerializeField] private Projectiles.ProjectileConstructor.Flyers.ProjectileFlyManager flyManager;
        private AudioManagerFmod audioManager;

        
        [Inject]
        private void Init(AudioManagerFmod audioManager)
        {
            this.audioManager = audioManager;
        }

        private void Start()
        {
            // The path is chosen once in Start, so changing soundType afterwards has no effect.
            // Values without a case give an empty path.
            var sound = soundType switch
            {
                SoundType.ExplodeBarrel => "SFX/ExplodableFall",
                SoundType.WoodenBarrel => "SFX/WoodFall",
                SoundType.Spike => "SFX/SpikeFall",
                SoundType.Enemy => "SFX/EnemyFall",
                _ => ""
            };
            
            // Subscribing to the subject itself, rather than to the result of StartFly, catches
            // every completion. AddTo(this) ends the subscription when this component is
            // destroyed.
            flyManager.OnComplete.Subscribe(_ =>
            {
                audioManager.Play(new FmodAudioData(sound, transform));
            }).AddTo(this);
        }
    }
}
