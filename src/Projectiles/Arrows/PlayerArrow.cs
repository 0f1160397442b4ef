/*
 * Drives a pooled player arrow. SetDirection starts a flight, Start's fixed-update stream pushes
 * the rigidbody along the stored direction, and trigger contacts become damage built from the
 * owner's stats. Init must run first because it caches the rigidbody, particle factory and audio
 * manager. SetDirection then creates the particle trail, records the owner, rotates the child
 * sprite, tints the light from the equipped weapon's effect and schedules Dispose after the
 * lifetime. A zero targetDirection doubles as the idle state, so OnDespawned clears it, along with
 * the owner and the per-shot bonuses, before pool reuse.
 */
using System;
using Communicate;
using Models;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

namespace Projectiles.Arrows
{
    public class PlayerArrow : Projectile
    {
        /// <summary>
        /// Light whose colour SetDirection sets from the weapon effect, or resets to defaultColor.
        /// </summary>
        [SerializeField]
        private FunkyCode.Light2D light;
        
        /// <summary>
        /// Fallback light colour; its alpha is also kept when an effect colour is applied.
        /// </summary>
        [SerializeField]
        private Color defaultColor;

        /// <summary>
        /// Multiplies DamageAdditive before rounding. For example, 7 times 1.5 gives 10.5, which
        /// Math.Round turns into 10 because it rounds halves to even.
        /// </summary>
        public float DamageModifier { get; set; } = 1f;

        /// <summary>
        /// Passed into the damage data as the reaction animation override for targets this arrow
        /// hits.
        /// </summary>
        public StateReactionType stateReactionType = StateReactionType.NonStopping;

        /// <summary>
        /// Force added on every physics step, so it acts as continuous thrust. It is scaled by the
        /// direction's length, which SetDirection does not normalize.
        /// </summary>
        public float Speed = 200f;

        /// <summary>
        /// Distance the arrow is moved along its rotated child's right axis at launch, so it starts
        /// slightly ahead of the spawn point.
        /// </summary>
        private const float ArrowSpawnFarness = .1f;

        private Rigidbody2D rb;
        private AudioContainer audioContainer;
        private GameObject owner;
        private Vector3 targetDirection;
        private Custom.ArrowParticles.Factory particlesFactory;
        private Custom.ArrowParticles particles;
        private Managers.AudioManagerFmod audioManager;

        /// <summary>
        /// Zenject calls this on injection. It caches components from this object and its children,
        /// so it must run before Start and SetDirection use rb or particlesFactory.
        /// </summary>
        [Inject]
        private void Init(Custom.ArrowParticles.Factory particlesFactory, Managers.AudioManagerFmod audioManager)
        {
            rb = GetComponent<Rigidbody2D>();
            audioContainer = GetComponentInChildren<AudioContainer>();
            this.particlesFactory = particlesFactory;
            this.audioManager = audioManager;
        }

        public override void OnDespawned()
        {
            base.OnDespawned();
            
            // Skips the reset when the transform is already destroyed.
            if (transform == null)
            {
                return;
            }
            
            // A zero direction switches off the thrust stream in Start, so a pooled arrow stays
            // still until SetDirection is called again.
            targetDirection = Vector3.zero;
            transform.GetChild(0).localRotation = Quaternion.identity;
            transform.rotation = Quaternion.identity;
            owner = null;
            // Per-shot bonuses are cleared so the next shot from the pool starts without them.
            PenetrationCount = 0;
            CritChanceAdditive = 0;
        }

        public override void Dispose()
        {
            // particles stays null until SetDirection has run, so a Dispose before any launch
            // skips the stop.
            if (particles != null)
            {
                particles.Stop();
            }
            
            base.Dispose();
        }

        private void Start()
        {
            // This stream lives as long as the component (AddTo(this)), not per shot. The
            // zero-direction filter is what turns it on and off between pool uses.
            Observable.EveryFixedUpdate().Where(_ => targetDirection != Vector3.zero).Subscribe(_ =>
            {
                rb.AddForce(targetDirection * Speed);
            }).AddTo(this);
            

            // Contacts with the owner, or while the object is inactive, are ignored, so the arrow
            // cannot hit its shooter.
            gameObject.OnTriggerEnter2DAsObservable()
                .Where(x => x.gameObject != owner && gameObject.activeInHierarchy)
                .Subscribe(collider =>
                {
                    // A collider without an IDamagable, or with IsDamagable false, is passed
                    // through without stopping the arrow or using up penetration.
                    if (!(collider.GetComponent<IDamagable>() is { } damagable) || !damagable.IsDamagable)
                    {
                        return;
                    }
                    particles.Stop();
                    particles.Hit();
                    audioManager.Play(new FmodAudioData("SFX/PlayerArrowHit", transform));
                    PlayerStateBehaviour ownerBehaviour = owner.GetComponent<PlayerStateBehaviour>();
                    // The base damage data comes from the owner's stats manager; its Value is
                    // overwritten below.
                    DamageData damageData = ownerBehaviour.StatsManagerPlayer.GetDamageData(
                        color: ColorStorage.Effects.White,
                        position: transform.position, 
                        damagable: damagable,
                        reactAnimationOverride: stateReactionType,
                        hitDirection: targetDirection,
                        damageSource: ownerBehaviour.PlayerStats.ShootData.ShootDamageSource);

                    // Value is replaced, not added to: it becomes DamageAdditive scaled by
                    // DamageModifier and rounded. CritChanceAdditive is then added on top of the
                    // owner's crit chance.
                    damageData.Value = DamageAdditive;
                    damageData.Value *= DamageModifier;
                    damageData.Value = (float)Math.Round(damageData.Value);
                    damageData.CritChance += CritChanceAdditive;

                    // The owner's pre-hit subjects and the arrow's own receive the same mutable
                    // DamageData before DealDamage, so subscribers can still change it.
                    if (ownerBehaviour != null)
                    {
                        ownerBehaviour.OnPreArrowHit.OnNext(damageData);
                        ownerBehaviour.OnPreHit.OnNext(damageData);
                    }
                    
                    OnPreHit.OnNext(damageData);
                    DamageResponseData damageResponseData = damagable.DealDamage(damageData);
                    // A null response ends the arrow at once, skipping hit events and penetration.
                    if (damageResponseData == null)
                    {
                        Dispose();
                        return;
                    }
                    // Hit events fire only when damage was actually applied.
                    if (damageResponseData.IsDamaged)
                    {
                        OnHit.OnNext(damageResponseData);
                        
                        if (ownerBehaviour != null)
                        {
                            ownerBehaviour.OnArrowHit.OnNext(damageResponseData);
                        }
                    }

                    // Every contact that reaches this point, damaged or not, uses one penetration.
                    // With PenetrationCount 2 the arrow passes through two targets and is disposed
                    // on the third.
                    if (PenetrationCount > 0)
                    {
                        PenetrationCount--;
                    }
                    else
                    {
                        Dispose();
                    }
                }).AddTo(this);
        }

        /// <summary>
        /// Only valid after SetDirection has created particles.
        /// </summary>
        public void SetParticleColor(Color color)
        {
            particles.SetParticleColor(color);
        }

        public override void SetDirection(Vector3 direction, float lifeTime, GameObject owner)
        {
            // A zero direction is replaced by right, because zero is the idle state for the thrust
            // stream.
            if (direction == Vector3.zero)
            {
                direction = Vector3.right;
            }
            
            // A new particle trail is created for each launch and stopped on a hit or on Dispose.
            particles = particlesFactory.Create(this);
            targetDirection = direction;
            this.owner = owner;
            PlayerStateBehaviour ownerBehaviour = owner.GetComponent<PlayerStateBehaviour>();
            audioManager.Play(new FmodAudioData("SFX/ArrowShoot", transform));
            // Atan2 gives the heading. For direction (0,1) it is 90 degrees, so the child sprite
            // points up.
            var angleRadX = Mathf.Atan2(targetDirection.y, targetDirection.x);
            var angleDegX = angleRadX * Mathf.Rad2Deg;
            transform.GetChild(0).localRotation = Quaternion.AngleAxis(angleDegX, Vector3.forward);
            transform.transform.position += transform.GetChild(0).transform.right * ArrowSpawnFarness;

            // The lifetime timer is added to the inherited disposable rather than to this
            // component.
            Observable.Timer(TimeSpan.FromSeconds(lifeTime)).FirstOrDefault().Subscribe(_ => Dispose()).AddTo(disposable);
            
            Color color;
            PlayerEquipmentView secondaryView = ownerBehaviour.Inventory.SecondaryWeaponView.Value;
            BowWeaponView primaryView = ownerBehaviour.Inventory.PrimaryWeaponView.Value as BowWeaponView;
            // Colour priority: a showing bow primary uses its effect colour, or the default if it
            // has no effect. Otherwise the secondary weapon's effect colour is used, and failing
            // that the default.
            if (primaryView is { IsShowing: true })
            {
                if (primaryView.Slot != null && primaryView.Slot.EffectKey != null)
                {
                    color = primaryView.Slot.GetEffect().AssociatedColors.Modifialable;
                    ChangeColorToEffect(color);
                }
                else
                {
                    ChangeColorToDefault();
                }
            }
            else if (secondaryView != null && secondaryView.Slot != null && secondaryView.Slot.EffectKey != null)
            {
                color = ownerBehaviour.Inventory.SecondaryWeaponView.Value.Slot.GetEffect().AssociatedColors.Modifialable;
                ChangeColorToEffect(color);
            }
            else
            {
                ChangeColorToDefault();
            }
        }
        
        /// <summary>
        /// Keeps the default alpha so only the hue follows the effect colour.
        /// </summary>
        private void ChangeColorToEffect(Color color)
        {
            color.a = defaultColor.a;
            light.color = color;
        }
        
        private void ChangeColorToDefault()
        {
            light.color = defaultColor;
        }
    }
}
