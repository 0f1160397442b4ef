/*
 * Fades out some sprites and disables some colliders while any enemy is inside a trigger circle
 * added at runtime, and restores them when the circle is empty. Enter and exit events keep
 * collidedEnemies up to date, and changes to its count drive the fade one second later.
 * RefreshFrom adds another object's colliders and sprites to the controlled sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace Custom
{
    public class HideWhenEnemiesAround : MonoBehaviour
    {
        [SerializeField] private List<Collider2D> colliders;
        [SerializeField] private List<SpriteRenderer> renderers;

        public ReactiveCollection<EnemyStateBehaviour> collidedEnemies { get; } = new ReactiveCollection<EnemyStateBehaviour>();

        private CircleCollider2D collider;

        [SerializeField] private float triggerRadius = 7f;
        [SerializeField] private float animationDuration = 2f;
        
        private void Start()
        {
            // The circle is created in Start from triggerRadius, so changing triggerRadius
            // afterwards does not resize it.
            collider = gameObject.AddComponent<CircleCollider2D>();
            collider.isTrigger = true;
            collider.radius = triggerRadius;

            collider.OnTriggerEnter2DAsObservable()
                .Select(x => x.gameObject)
                .Merge(collider.OnCollisionEnter2DAsObservable().Select(x => x.gameObject))
                .Where(x => x.GetComponent<EnemyStateBehaviour>() != null)
                .Subscribe(x =>
                {
                    var enemy = x.GetComponent<EnemyStateBehaviour>();
                    // Every trigger or collision enter adds the enemy, so the same enemy can be
                    // listed more than once, and each exit removes one entry.
                    collidedEnemies.Add(enemy);
                }).AddTo(this);

            collider.OnTriggerExit2DAsObservable()
                .Select(x => x.gameObject)
                .Merge(collider.OnCollisionExit2DAsObservable().Select(x => x.gameObject))
                .Where(x => x.GetComponent<EnemyStateBehaviour>() != null)
                .Subscribe(x =>
                {
                    var enemy = x.GetComponent<EnemyStateBehaviour>();
                    if (collidedEnemies.Contains(enemy))
                    {
                        collidedEnemies.Remove(enemy);
                    }
                })
                .AddTo(this);

            // StartWith applies the state once at startup. Delay shifts every update by one
            // second, and the handler reads Count when it runs, not the count at the time of the
            // change.
            collidedEnemies.ObserveCountChanged().StartWith(collidedEnemies.Count).Delay(TimeSpan.FromSeconds(1)).Subscribe(_ =>
            {
                if (collidedEnemies.Count > 0)
                {
                    colliders.Where(x => x != null).ForEach(x => x.enabled = false);
                    renderers.Where(x => x != null).ForEach(x => x.DOFade(0f, animationDuration));
                }
                else
                {
                    colliders.Where(x => x != null).ForEach(x =>  x.enabled = true);
                    renderers.Where(x => x != null).ForEach(x => x.DOFade(1f, animationDuration));
                }
                    
            }).AddTo(this);
        }

        public void RefreshFrom(GameObject gameObject)
        {
            var collidersResult = gameObject.GetComponentsInChildren<Collider2D>();
            var renderersResult = gameObject.GetComponentsInChildren<SpriteRenderer>();
            
            // The runtime circle is excluded, so hiding never disables the enemy detector itself.
            colliders.AddRange(collidersResult.Where(x => !colliders.Contains(x) && x != collider));
            renderers.AddRange(renderersResult.Where(x => !renderers.Contains(x)));
        }
    }
}
