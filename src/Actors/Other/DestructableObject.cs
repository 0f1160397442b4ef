/*
 * A breakable prop that takes hits through IDamagable. Each hit shows a pooled splash and lowers
 * health. At zero or less it breaks once: it plays a sound, emits the attacker position on
 * OnDestroy, swaps in the broken sprite and removes the collider. It then scatters splinters and
 * moves to the Default layer.
 */
using System;
using Communicate;
using InsaneScatterbrain.Extensions;
using Managers;
using Models;
using UniRx;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

namespace Actors.Other
{
    public class DestructableObject : MonoBehaviour, IDamagable
    {
        [SerializeField] SpriteRenderer renderer;

        [SerializeField] Sprite destroyedSprite;
        [SerializeField] Collider2D collider;
        [SerializeField] AudioSource audioSource;
        [SerializeField] Sprite[] splinters;
        [SerializeField] float splinterCountMin;
        [SerializeField] float splinterCountMax;
        [SerializeField] Splinter splinterPrefab;
        [SerializeField] float splintersFadeTime;
        [SerializeField] float splintersFadeDelay;
        [SerializeField] float splintersSpeed;

        [SerializeField] float health;
        
        ResourcesManager resourcesManager;
        AudioManagerFmod audioManager;

        public Subject<Vector2> OnDestroy = new Subject<Vector2>();

        private float audioThrottleTime = 0.1f;
        
        HitSplash.Pool hitSplashPool;

        public bool IsTargetable { get; protected set; } = true;
        public bool IsDamagable { get; protected set; } = true;
        private LayerMask layerDefault;

        void Awake()
        {
            layerDefault = LayerMask.NameToLayer("Default");
        }
        
        [Inject]
        void Init(ResourcesManager resourcesManager, AudioManagerFmod audioManager, HitSplash.Pool hitSplashPool)
        {
            this.resourcesManager = resourcesManager;
            this.audioManager = audioManager;
            this.hitSplashPool = hitSplashPool;

            // The splinter sprites are shuffled once per object, so the i-th splinter takes a
            // varying sprite.
            splinters.Shuffle(new System.Random());
        }
        
        /// <summary>
        /// Guards Destroy so repeated lethal hits break the object only once; health keeps
        /// dropping, but nothing more happens.
        /// </summary>
        bool isKilled;
        
        public void Destroy(Vector2 attackerPosition)
        {
            if(isKilled)
                return;
        
            isKilled = true;
            IsTargetable = false;
            
            PlayAudio();

            OnDestroy.OnNext(attackerPosition);

            // Points from the attacker to the object and is not normalized, so its length is the
            // distance between them.
            var moveVector = transform.position.ToVector2() - attackerPosition;

            renderer.sprite = destroyedSprite;
            collider.isTrigger = true;
            // This resolves to Unity's Object.Destroy, not this class's Destroy(Vector2). The
            // removal happens at frame end, so making the collider a trigger first stops it
            // blocking in the meantime.
            Destroy(collider);

            // Random.Range with floats returns a float, so the loop rounds up: a count of 3.4
            // spawns four splinters (i = 0 to 3).
            var count = Random.Range(splinterCountMin, splinterCountMax);

            for (int i = 0; i < count; i++)
            {
                Vector2 moveVector2;
                
                // The integer Random.Range excludes its max, so this is a coin flip. A splinter
                // either flies along the attacker direction or takes a random vector up to
                // splintersSpeed long.
                if(Random.Range(0, 2) == 0)
                {
                    moveVector2 = moveVector;
                }
                else
                {
                    moveVector2 = Random.insideUnitCircle * splintersSpeed;
                }
                
                var position = transform.position.ToVector2() + Random.insideUnitCircle * 0.1f;
                
                var rotation = Random.Range(0, 360f);
                
                var splinter = Instantiate(splinterPrefab, position, Quaternion.Euler(0, 0, rotation));
                
                splinter.Init(splinters[i], moveVector2, splintersFadeDelay, splintersFadeTime);
            }
            
            gameObject.layer = layerDefault;
        }

        public GameObject GameObject => gameObject;

        private void ShowSplash(DamageData damageData)
        {
            // The splash sits 0.2 units back along the attack direction, on the side the hit came
            // from.
            hitSplashPool.Spawn((Vector2)transform.position - damageData.AttackDirection.normalized * 0.2f);
        }

        public DamageResponseData DealDamage(DamageData damageData)
        {
            ShowSplash(damageData);
            
            health -= damageData.Value;

            if (health <= 0)
            {
                Destroy(damageData.AttackPosition);
            }
            
            var response = new DamageResponseData(true, true, false, false, false, damageData.Value, damageData);

            // The response counts as damage only when the attack's owner has a
            // PlayerStateBehaviour.
            if (damageData.Owner == null || damageData.Owner.GameObject.GetComponent<PlayerStateBehaviour>() == null)
            {
                response.IsDamaged = false;
            }
            
            return response;
        }

        private void PlayAudio()
        {
            audioSource.pitch = Random.Range(0.7f, 1.3f);

            audioManager.Play(new Models.FmodAudioData("SFX/WoodDestroy", transform));
        }
    }
}
