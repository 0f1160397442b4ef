/*
 * Spawns a random burst of splinter fragments at a projectile's position when the projectile is
 * disposed. Each fragment gets a random spin, a small position jitter and a random push. It then
 * fades and removes itself through Splinter.Init.
 */
using System;
using Projectiles;
using UniRx;
using UnityEngine;

namespace Actors.Other
{
    [RequireComponent(typeof(Projectile))]
    public class PlayEffectAfterProjectileDispose : MonoBehaviour
    {
        [SerializeField] private Sprite[] splinters;
        [SerializeField] private float splinterCountMin;
        [SerializeField] private float splinterCountMax;
        [SerializeField] private Splinter splinterPrefab;

        [SerializeField] private float splintersFadeTime;
        [SerializeField] private float splintersFadeDelay;
        [SerializeField] private float splintersSpeed;

        private Projectile projectile;

        private void Awake()
        {
            projectile = GetComponent<Projectile>();
        }

        private void Start()
        {
            projectile
                .OnDispose
                .Subscribe(_ =>
                {
                    // Range with floats returns a fractional count, and the loop runs for every
                    // integer below it. For example, 2.7 spawns splinters 0, 1 and 2. The i-th
                    // splinter uses sprite i from the splinters array.
                    var countOfSplinters = UnityEngine.Random.Range(splinterCountMin, splinterCountMax);
                    for (var i = 0; i < countOfSplinters; i++)
                    {
                        var speed = UnityEngine.Random.insideUnitCircle * splintersSpeed;
                        // Positions are jittered up to 0.1 units so fragments do not all start at
                        // one point.
                        var position = transform.position.ToVector2() + UnityEngine.Random.insideUnitCircle * 0.1f;
                        var splinter = Instantiate(splinterPrefab, position, Quaternion.Euler(0,0, UnityEngine.Random.Range(0f,360f)));
                        splinter.Init(splinters[i], speed, splintersFadeDelay, splintersFadeTime);
                    }
                })
                .AddTo(this);
        }
    }
}
