/*
 * Deals one burst of area damage when ApplyDamage is called. Every object within damageRadius,
 * other than this one, that has an ICommunicate component receives a prepared DamageData; then a
 * hit sound plays and the camera shakes. The damage data is built once in Init, so its position is
 * where the projectile stood at injection. SmawpBossTail targets get a separate fixed DamageData.
 */
using System;
using System.Linq;
using Communicate;
using Enemies.Bosses.SwampBoss;
using Models;
using UniRx;
using UnityEngine;
using Zenject;

namespace Projectiles.ProjectileConstructor.Damagers
{
    /// <summary>
    /// Attack damage only once
    /// </summary>
    public class ProjectileDamagerOnce : ProjectileDamager
    {
        [SerializeField] 
        private float damageRadius = 1f;
        [SerializeField] 
        private float damageAmount = 40f;

        private Subject<Unit> onComplete = new Subject<Unit>();
        private AudioContainer audioContainer;
        private DamageData projectileDamageData;
        private DamageData projectileDamageDataBossFix;
        private CameraManager cameraManager;
        
        [Inject]
        private void Init(
            AudioContainer audioContainer,
            Managers.StatsManager statsManager,
            CameraManager cameraManager)
        {
            this.cameraManager = cameraManager;
            this.audioContainer = audioContainer;
            projectileDamageData = statsManager.GetDamageData(ColorStorage.Effects.White, transform.position, true);
            // Fixed DamageData with value 500, used only for SmawpBossTail targets.
            projectileDamageDataBossFix = new DamageData(500, 0, 0, ColorStorage.Effects.White, transform.position);
            projectileDamageData.Value = damageAmount;
        }
        
        public override IObservable<Unit> ApplyDamage()
        {
            bool IsNotSelf(Collider2D collider)
            {
                return collider.gameObject != gameObject;
            }

            // The foreach casts each found ICommunicate to IDamagable, so all of them must
            // implement it.
            foreach (IDamagable damagable in Physics2D.OverlapCircleAll(transform.position, damageRadius)
                                                    .Where(IsNotSelf)
                                                    .Select(collider2D1 => collider2D1.GetComponent<ICommunicate>())
                                                    .Where(communicate => communicate != null))
            {
                // The same DamageData instances are passed to every target on every call.
                var item2 = ((object) damagable) is SmawpBossTail ? projectileDamageDataBossFix : projectileDamageData;
                damagable.DealDamage(item2);
            }

            audioContainer.hitAudioSource.Play();
            cameraManager.Shake(2f, 0.2f);
            // Completes at once with a single Unit, so callers can chain work after the damage.
            return Observable.Return(Unit.Default);
        }

        public override void Dispose()
        {
            onComplete?.Dispose();
        }
    }
}
