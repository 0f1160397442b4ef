/*
 * Pooled hit splash that moves to the hit point, takes a random Z rotation within minMaxRotation
 * and fades its sprite from opaque to clear over fadeDuration. The nested Pool gives each instance
 * a 0.5-second lifetime.
 */
using System;
using Custom;
using DG.Tweening;
using UnityEngine;
using Zenject;

public class HitSplash : MonoBehaviour, IPoolable<Vector2>
{
    [SerializeField] private SpriteRenderer hitSplashImage;
    [SerializeField, Range(0f, 2f)] private float fadeDuration = 0.5f;
    [SerializeField] private Vector2 minMaxRotation = new Vector2(-50, 50);
    private Tween fadeTween;

    public void OnSpawned(Vector2 hitPosition)
    {
        transform.position = hitPosition;
        transform.rotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(minMaxRotation.x, minMaxRotation.y));
        fadeTween = BuildFade().Play();
    }

    public void OnDespawned()
    {
        // Killing the fade keeps it from touching the sprite after the object goes back to the
        // pool.
        fadeTween.Kill();
    }

    private Tween BuildFade()
    {
        var sequence = DOTween.Sequence();
        sequence.Append(hitSplashImage.DOFade(0, fadeDuration).From(1));
        return sequence;
    }
    
    public class Pool : MyMonoPool<Vector2, HitSplash>
    {
        public override float LifeTime => 0.5f;
    }
}
