/*
 * Pooled after-image of the player. On spawn it copies the player's position and the sprite and
 * materials of a Body child, then fades every material's alpha from 1 to 0. When the fade ends it
 * hands itself back to the injected pool.
 */
using System;
using DG.Tweening;
using UnityEngine;
using Zenject;
using Custom;

public class GhostEffect : MonoBehaviour, IPoolable<PlayerStateBehaviour, float, Color>
{
    [SerializeField] private SpriteRenderer spriteRenderer;

    private IDisposable LifeTimeTrigger;

    private Pool pool;
    
    [Inject]
    void Init(Pool pool) 
    {
        this.pool = pool;
    }

    public void OnDespawned()
    {
    }

    public void OnSpawned(PlayerStateBehaviour player, float fadeTime, Color color)
    {
        transform.position = player.transform.position;
        // Looks up a child named Body under the player's Animator. If it is absent, Find returns
        // null and the GetComponent call throws.
        var playerMat = player.Animator.transform.Find("Body").GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = playerMat.sprite;
        spriteRenderer.materials = playerMat.materials;
        
        BuildFade(fadeTime).OnComplete(() => pool.Despawn(this)).Play();
    }

    Tween BuildFade(float fadeTime)
    {
        var seq = DOTween.Sequence();
        // Every fade is joined into one sequence, so they run in parallel and the sequence
        // completes after fadeTime.
        spriteRenderer.materials.ForEach((x) => seq.Join(x.DOFade(0f, fadeTime).From(1f)));
        return seq;
    }

    public class Pool : MyMonoPool<PlayerStateBehaviour, float, Color,GhostEffect>
    {
    }
}
