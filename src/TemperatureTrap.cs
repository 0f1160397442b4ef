/*
 * Zone that heats players standing in it and can ignite enemies that enter. Entering players join
 * a list that a per-frame stream walks, raising each one's temperature by the frame time. Once a
 * player's temperature is at its maximum and they carry no fire effect, the stream applies fire.
 * Leaving removes the player from the list. One fire effect, created in Start with player damage
 * reduction turned off, is passed to every AddEffect call.
 */
using System.Collections.Generic;
using Effects.Base;
using Effects.Concrete;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

public class TemperatureTrap : MonoBehaviour
{
    [SerializeField] private bool igniteEnemy;

    private EffectFactory effectFactory;
    private List<PlayerStateBehaviour> playersUnderAttack = new();
    private const string fireEffectKey = "Effects.Concrete.FireEffect";

    [Inject]
    private void Init(EffectFactory effectFactory)
    {
        this.effectFactory = effectFactory;
    }

    private void Start()
    {
        var fireEffect = effectFactory.Create(typeof(FireEffect), 1);
        ((FireEffect)fireEffect).NeedReduceFireDamageForPlayer = false;

        this.gameObject.OnTriggerEnter2DAsObservable()
            .Select(x => x.GetComponent<StateBehaviour>())
            .Where(x => x != null)
            .Subscribe(behaviour =>
            {
                // The Contains check stops a player from being listed twice on re-entry, so a
                // single exit removes them completely.
                if (behaviour is PlayerStateBehaviour player && !playersUnderAttack.Contains(player))
                {
                    playersUnderAttack.Add(player);
                }
                else if (behaviour is EnemyStateBehaviour enemy && !enemy.EffectManager.EffectDict.ContainsKey(fireEffectKey) && igniteEnemy)
                {
                    // Runs only when igniteEnemy is set and the enemy has no effect under the fire
                    // key. Enemies are never added to the heating list.
                    enemy.EffectManager.AddEffect(fireEffect, enemy);
                }
            })
            .AddTo(this);

        Observable.EveryUpdate()
            .Where(_ => playersUnderAttack.Count > 0)
            .Subscribe(_ =>
            {
                foreach (var player in playersUnderAttack)
                {
                    player.SetTemperature(Time.deltaTime);
                    if (player.Temperature.IsMaxValue && !player.EffectManager.EffectDict.ContainsKey(fireEffectKey))
                    {
                        player.EffectManager.AddEffect(fireEffect, player);
                    }
                }
            })
            .AddTo(this);

        this.gameObject.OnTriggerExit2DAsObservable()
            .Select(x => x.GetComponent<StateBehaviour>())
            .Where(x => x is PlayerStateBehaviour)
            .Select(x => x as PlayerStateBehaviour)
            .Subscribe(behaviour => { playersUnderAttack.Remove(behaviour); })
            .AddTo(this);
    }
}
