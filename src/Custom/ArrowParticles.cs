/*
 * A pooled particle effect that follows a Projectile each frame and tints its flight and hit
 * particles from the player's equipped effect. OnSpawned stores the arrow and pool and picks the
 * colour. Stop halts the flight particles and detaches from the arrow, then after lifeAfterStop
 * seconds calls Dispose. Dispose restores the default colour and returns the object to the pool.
 */
using System;
using Projectiles;
using UniRx;
using UnityEngine;
using Managers;
using Modifiers;
using Zenject;

namespace Custom
{
    public class ArrowParticles : MonoBehaviour, IPoolable<Projectile, Zenject.IMemoryPool>, IDisposable
    {
        [SerializeField] private float lifeAfterStop;

        [SerializeField] private ParticleSystem flyParticles;
        [SerializeField] private ParticleSystem hitParticles;
        [SerializeField] private Color defaultColor;
        
        private Projectile playerArrow;
        private IMemoryPool pool;
        
        private PlayersManager playersManager;
        
        [Inject]
        private void Init(PlayersManager playersManager)
        {
            this.playersManager = playersManager;
        }
        
        public void OnDespawned()
        {
        }

        private void Update()
        {
            // Unity's bool conversion is false for null and for a destroyed object, so following
            // stops once Stop clears the field or the arrow is destroyed.
            if (playerArrow)
            {
                transform.position = playerArrow.transform.position;
            } 
        }

        public void OnSpawned(Projectile playerArrow, IMemoryPool pool)
        {
            this.playerArrow = playerArrow;
            this.pool = pool;
            
            Color color;
            
            var secondaryWeaponView = playersManager.Player.Inventory.SecondaryWeaponView.Value;
            // The `as` cast gives null when the primary weapon is not a bow, and the `is {
            // IsShowing: true }` pattern below then fails.
            var weaponView = playersManager.Player.Inventory.PrimaryWeaponView.Value as BowWeaponView;

            // A shown bow decides the colour on its own; the secondary weapon is checked only when
            // no bow is showing.
            if (weaponView is { IsShowing: true })
            {
                if (weaponView.Slot != null && weaponView.Slot.EffectKey != null)
                {
                    color = weaponView.Slot.GetEffect().AssociatedColors.Modifialable;
                    ChangeColorToEffect(color);
                }
                else
                {
                    ChangeColorToDefault();
                }
                
                // Returning here keeps the secondary weapon from overwriting the bow's colour.
                return;
            }

            if (secondaryWeaponView != null && secondaryWeaponView.Slot != null &&
                secondaryWeaponView.Slot.EffectKey != null)
            {
                color = playersManager.Player.Inventory.SecondaryWeaponView.Value.Slot.GetEffect().AssociatedColors.Modifialable;
                ChangeColorToEffect(color);
            }
            else
            {
                ChangeColorToDefault();
            }
        }

        private void ChangeColorToEffect(Color color)
        {
            var main = flyParticles.main;
            main.startColor = color;
            
            var mainHit = hitParticles.main;
            mainHit.startColor = color;
        }

        private void ChangeColorToDefault()
        {
            var main = flyParticles.main;
            main.startColor = defaultColor;
            
            var mainHit = hitParticles.main;
            mainHit.startColor = defaultColor;
        }

        public void Stop()
        {
            flyParticles.Stop();
            playerArrow = null;
            // AddTo(this) ties the timer to this GameObject, so the delayed Dispose does not fire
            // once the object is destroyed.
            Observable.Timer(TimeSpan.FromSeconds(lifeAfterStop))
                      .Subscribe(_ =>
                      {
                          Dispose();  
                          
                      }).AddTo(this);
        }

        public void Hit()
        {
            hitParticles.Play();
        }

        public void SetParticleColor(Color color)
        {
            var main = flyParticles.main;
            var mainHit = hitParticles.main;
            main.startColor = new ParticleSystem.MinMaxGradient(color);
            mainHit.startColor = new ParticleSystem.MinMaxGradient(color);
        }

        public void Dispose()
        {
            // The colour is reset before the object returns to the pool, so the next spawn starts
            // from the default until OnSpawned recolours it.
            SetParticleColor(defaultColor);
            pool?.Despawn(this);
            // With pool cleared, a second Dispose call only resets the colour and does not despawn
            // again.
            pool = null;
        }
        
        /// <summary>
        /// The Zenject pool passes the Projectile to OnSpawned, which is how each effect learns
        /// which arrow to follow.
        /// </summary>
        public class Pool : MonoMemoryPool<Projectile, ArrowParticles>
        {
        }

        public class Factory : PlaceholderFactory<Projectile, ArrowParticles>
        {
        }
    }
}
