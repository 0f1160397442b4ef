/*
 * Pooled score pickup. On spawn it moves to the parent's position with z set to 0, becomes that
 * parent's child and is kicked in a random direction. When the player touches it, it plays a
 * sound, adds score scaled by the player's reward multiplier and returns to the pool.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;
using DG.Tweening;
using Managers;
using Models;
using Custom;

public class ScoreLoot : MonoBehaviour, IPoolable<Transform>
{
    [SerializeField]
    private int score = 25;
    // Скрипт подсвечивает объект
    private Light2dSinAlpha light2dSinAlpha;
    private Rigidbody2D rigidbody;
    private Pool pool;
    // Инжект в конструктор необходимого пула
    [Inject]
    private void Init(Pool pool)
    {
        this.pool = pool;
    }

    void Awake()
    {
        light2dSinAlpha = GetComponent<Light2dSinAlpha>();
        rigidbody = GetComponent<Rigidbody2D>();
    }

    public void OnDespawned()
    {
        light2dSinAlpha.Reset();
    }

    public void OnSpawned(Transform parent)
    {
        transform.position = MyVector.ResetZAxis(parent.position,0);
        transform.SetParent(parent);
        // A random unit direction times 2.5 as an impulse, so every spawn flies off with the same
        // strength in a different direction.
        rigidbody.AddForce(UnityEngine.Random.insideUnitCircle.normalized * 2.5f, ForceMode2D.Impulse);
    }

    private void Start()
    {
        // Реактивная подписка на ТригерЭникт
        gameObject
            .OnTriggerEnter2DAsObservable()
            // Проверка на то, что мы столкнулись с меном
            .Select(collider => collider.GetComponent<PlayerStateBehaviour>())
            .Where(player => player != null)
            .Where(_ => gameObject != null && gameObject.activeInHierarchy)
            .Subscribe(player =>
            {
                player.AudioManagerFmod.Play(new FmodAudioData("SFX/Score", player.transform));
                // Rounded to an int: score 25 with multiplier 1.5 gives 37.5, which
                // Mathf.RoundToInt turns into 38, since halves go to the even number.
                player.StatsManagerPlayer.Score.Value += Mathf.RoundToInt( score * player.StatsManagerPlayer.RewardMultiplier.Value );
                //Возвращаем объект обратно в пул
                pool.Despawn(this);
            }).AddTo(this);
    }

    // Вспомогательный класс для получения объекта пула
    public class Pool : MyMonoPool<Transform, ScoreLoot>
    {
        public override float LifeTime { get; } = 10f;
    }
}
