/*
 * Links an enemy to a quest effect. Entering the trigger or leaving the idle state switches on
 * target search. If the enemy dies while carrying the effect keyed by EffectKey, this quest object
 * is used for the current player. Without that effect, each hit is passed to Health.ChangeAt with
 * the damage amount and also switches on search.
 */
using Effects.Base;
using Managers;
using System.Linq;
using BehaviorDesigner.Runtime;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

public class TugarinsPechenegGhost : QuestableObject
{
    [SerializeField] private TypeReferences.TypeReference[] triggerTypes = {
        typeof(PlayerStateBehaviour)
    };

    [SerializeField] private EnemyStateBehaviour stateBehaviour;

    [SerializeField]
    [TypeReferences.Inherits(typeof(Effect))]
    public TypeReferences.TypeReference EffectKey;
    [SerializeField]
    private Collider2D activeTrigger;

    [Inject]
    private PlayersManager playersManager;

    protected override bool isNeedSeenSound => false;

    protected override void Start()
    {
        base.Start();
        activeTrigger.OnTriggerEnter2DAsObservable().Where(IsTriggeredBy).Subscribe(_ =>
        {
            stateBehaviour.EnableSearchTarget();
        }).AddTo(this);

        stateBehaviour.CurrentState
            .Where(x => x != null)
            .Where(x => x.GetType() != typeof(IdleStateAI)).Subscribe(_ =>
            {
                stateBehaviour.EnableSearchTarget();
            }).AddTo(this);

        stateBehaviour.EffectManager.EffectDict.ObserveAdd().Where(x => x.Key.Equals(EffectKey.ToString())).Subscribe(x =>
        {
            // Raises the effect's level once per current health point: health 3 gives three LvlUp
            // calls.
            for (var i = 0; i < stateBehaviour.StatsManager.Health.Value; i++)
            {
                stateBehaviour.EffectManager.EffectDict[x.Key].BaseData.LvlUp();
            }
        }).AddTo(this);

        stateBehaviour.AfterDamage.Where(_ => !stateBehaviour.EffectManager.EffectDict.ContainsKey(EffectKey.ToString())).Subscribe(damage =>
        {
            stateBehaviour.StatsManager.Health.ChangeAt(damage.DamageAmount, false);
            stateBehaviour.EnableSearchTarget();
        }).AddTo(this);

        stateBehaviour.OnDied.Where(_ => stateBehaviour.EffectManager.EffectDict.ContainsKey(EffectKey.ToString())).Subscribe(_ =>
        {
            Use(playersManager.Player);
        }).AddTo(this);
    }

    private bool IsTriggeredBy(Collider2D collider)
    {
        // A disabled component ignores trigger entries, and any one listed component type on the
        // collider is enough.
        return enabled
               && triggerTypes.Any(type => collider.TryGetComponent(type.Type, out _));
    }
}
