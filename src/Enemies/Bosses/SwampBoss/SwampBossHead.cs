/*
 * The swamp boss's head, which can be damaged and talked to. Awake turns the head to face the
 * player every half second. It also makes a tinted copy of the "AddColor" material and shows it as
 * a 300 ms flash each time health drops. Start links effect changes to the material list: added
 * effects copy the tail renderer's materials, and removed ones cut the list back to the base
 * material. DealDamage plays a hit sound and reduces health unless the owner is null or a
 * SmawpBossTail. It reports player hits and kills, and disables the collider at zero health.
 */
using System;
using System.Linq;
using Architecture;
using Communicate;
using TelraRix;
using Effects;
using Effects.Base;
using Enemies.Bosses;
using Managers;
using Models;
using Player;
using UI.Windows;
using UniRx;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace Enemies.Bosses.SwampBoss
{
    public class SwampBossHead : MonoBehaviour, ICommunicate, IDamagable
    {
        /// <summary>
        /// Set only by DialogueEnd and never cleared here.
        /// </summary>
        public bool IsDialogueEnd { get; private set; }
        
        public GameObject GameObject => gameObject;

        private StatsManager statsManager;

        [SerializeField] private Transform tail;
        [SerializeField] private SpriteRenderer tailRenderer;
        /// <summary>
        /// The original x scale is kept as the base, so the facing flip sets the sign of this value
        /// and never compounds earlier flips.
        /// </summary>
        private float scaleX;
        private PlayerStateBehaviour player;
        private AudioManagerFmod audioManager;
        private Collider2D collider;
        private ResourcesManager resourcesManager;
        /// <summary>
        /// Opaque white at 0.75 alpha, built anew on each read.
        /// </summary>
        private Color materialColor => new Color(1f, 1f, 1f, 0.75f);
        /// <summary>
        /// The flash material is found and removed by this name as a substring match.
        /// </summary>
        private string materialName = "Damage Material";
        private EffectManager effectManager;

        [Inject]
        private void Init(StatsManager statsManager, PlayerStateBehaviour player, AudioManagerFmod audioManagerFmod,
            ResourcesManager resourcesManager, EffectManager effectManager)
        {
            this.statsManager = statsManager;
            this.player = player;
            audioManager = audioManagerFmod;
            this.resourcesManager = resourcesManager;
            this.effectManager = effectManager;
        }

        private void Awake()
        {
            collider = GetComponent<Collider2D>();
            // Must be assigned before Start and the damage flash use it.
            SpriteRenderer = GetComponent<SpriteRenderer>();
            scaleX = transform.localScale.x;
            
            // Every 0.5 s: with scaleX 2, a player to the right gives x scale -2 and a player
            // level or to the left gives 2.
            Observable.Interval(TimeSpan.FromSeconds(0.5f))
                      .Subscribe(_ =>
                      {
                          var scale = transform.localScale;
                          if (player.transform.position.x > transform.position.x)
                              scale = new Vector3(-scaleX, scale.y, scale.z);
                          else
                              scale = new Vector3(scaleX, scale.y, scale.z);
                          transform.localScale = scale;
                      })
                      .AddTo(this);

            resourcesManager.Materials.TryGetValue("AddColor", out var materialSource);
            // The tint is set on a copy, so the shared material in resourcesManager keeps its
            // colour.
            var addColorMaterial = Instantiate(materialSource);
            addColorMaterial.name = materialName;
            addColorMaterial.color = materialColor;
            
            // Pairwise emits (previous, current) pairs, so only drops pass. For example 100→80
            // emits true, while 80→90 emits nothing. ShareReplay(1) lets both merged branches
            // share one health subscription.
            var healthStream = statsManager.Health
                                           .ObservableValue
                                           .Pairwise()
                                           .Where(health => health.Current < health.Previous)
                                           .SelectTo(true)
                                           .ShareReplay(1);
            
            // Each hit emits true at once and false 300 ms later. Since removal strips every
            // material with the flash name, a second hit within 300 ms loses its flash when the
            // first hit's false arrives.
            Observable.Merge(healthStream,
                            healthStream.SelectTo(false).Delay(TimeSpan.FromMilliseconds(300)))
                      .Subscribe(isInsertColor =>
                      {
                          if (isInsertColor) InsertColorMaterial(SpriteRenderer, addColorMaterial);
                          else RemoveColorMaterial(SpriteRenderer);
                      })
                      .AddTo(this);
        }

        private void Start()
        {
            effectManager.EffectDict.ObserveAdd()
                         .Subscribe(_ =>
                         {
                             // With at most two materials on the head, it takes over the tail
                             // renderer's whole material array when an effect is added.
                             if (SpriteRenderer.materials.Length <= 2)
                             {
                                 SpriteRenderer.materials = tailRenderer.materials;
                             }
                         }).AddTo(this);
            effectManager.EffectDict.ObserveRemove()
                         .Subscribe(_ =>
                         {
                             // Any effect removal keeps only the base material, which also drops a
                             // flash material that is showing.
                             SpriteRenderer.materials = SpriteRenderer.materials.Take(1).ToArray();
                         }).AddTo(this);
        }

        public void InsertColorMaterial(SpriteRenderer spriteRenderer, Material material)
        {
            var materialsList = SpriteRenderer.materials.ToList();
            // Index 1 keeps the base material first; the list must already hold at least one
            // material.
            materialsList.Insert(1, material);
            SpriteRenderer.materials = materialsList.ToArray();
        }

        public void RemoveColorMaterial(SpriteRenderer spriteRenderer)
        {
            // Every material whose name contains materialName is removed, so all stacked flashes
            // go in one call.
            spriteRenderer.materials = spriteRenderer.materials
                                                     .Where(material => !material.name.Contains(materialName))
                                                     .ToArray();
        }
        public void PlaySoundShow()
        {
            audioManager.Play(new FmodAudioData("Actors/Enemies/SwampBoss/Show", transform,
                isAutoRelease:true, is2d:true
            ));         
        }
        public void PlaySoundHide()
        {
            audioManager.Play(new FmodAudioData("Actors/Enemies/SwampBoss/Hide", transform,
                isAutoRelease:true, is2d:true
            ));
        }
        /// <summary>
        /// Tail sounds are placed at the tail transform; the head sounds use this transform. All
        /// are 2D and auto-released.
        /// </summary>
        public void PlaySoundTailShow()
        {
            audioManager.Play(new FmodAudioData("Actors/Enemies/SwampBoss/TailShow", tail,
                isAutoRelease:true, is2d:true
            ));
        }
        public void PlaySoundTailHide()
        {
            audioManager.Play(new FmodAudioData("Actors/Enemies/SwampBoss/TailHide", tail,
                isAutoRelease:true, is2d:true
            ));
        }
        public void PlaySoundRoar()
        {
            audioManager.Play(new FmodAudioData("Actors/Enemies/SwampBoss/Roar", transform,
                isAutoRelease:true, is2d:true
            ));
        }
        public DamageResponseData DealDamage(DamageData damageData)
        {
            // A dead head plays no sound and returns null.
            if (statsManager.Health.Value <= 0)
                return null;

            audioManager.Play(new FmodAudioData("Actors/Enemies/SwampBoss/DamageHead", transform,
                isAutoRelease:true, is2d:true
            ));

            // GetType compares the exact type, so only a SmawpBossTail itself is excluded. With a
            // null or tail owner the hit sound still plays, but health is unchanged and the result
            // is null.
            var response = damageData.Owner != null && damageData.Owner.GetType() != typeof(SmawpBossTail) ? statsManager.ReduceHealth(damageData) : null;
            
            if (response != null)
            {
                // Hit and kill notifications go out only when the damage owner is the player.
                var damagableAction = damageData.Owner as PlayerStateBehaviour;

                if (damagableAction != null)
                {
                    // The melee weapon's name is used when a WeaponView is present; otherwise the
                    // bow's name is used.
                    var nameKey = damagableAction.WeaponView != null
                        ? damagableAction.WeaponView.Weapon.NameKey
                        : damagableAction.BowView.Bow.NameKey;

                    if (response.IsDamaged)
                    {
                        damagableAction.OnHit.OnNext(response);

                        EventManager.SendPlayerHit(GetType().ToString(), nameKey,
                            damagableAction.GetType().ToString(),
                            damageData);
                    }

                    if (response.IsKilled)
                    {
                        damagableAction.OnKill.OnNext(response);

                        EventManager.SendPlayerKill(GetType().ToString(), nameKey,
                            damagableAction.GetType().ToString(),
                            damageData);
                    }
                }
            }

            // Once a reduction leaves health at zero or below, the collider is turned off so the
            // head takes no further hits.
            if (response != null && statsManager.Health.Value <= 0)
                collider.enabled = false;

            return response;
        }
        public SpriteRenderer SpriteRenderer { get; private set; }
        public bool IsTargetable => true;


        public bool IsDamagable => true;


        /// <summary>
        /// Equality is by reference.
        /// </summary>
        public bool Equals(ICommunicate other)
        {
            return this == other;
        }
        
        /// <summary>
        /// The head has no behaviour manager and can never be stunned.
        /// </summary>
        public IBehaviorManager GetBehaviorManager() => null;
        public StatsManager GetStats() => statsManager;
        public bool IsStunned => false;


        public void AddEffect(Effect effect)
        {
            effectManager.AddEffect(effect, this);
        }

        public void RemoveEffect(string effectId)
        {
            effectManager.RemoveEffect(effectId);
        }

        public void DialogueEnd()
        {
            IsDialogueEnd = true;
        }
    }
}
