/*
 * A plain class that exposes UniRx subjects as a shared event hub: producers call OnNext, and
 * every subscriber receives the payload. Enemy hit, death and push events carry DamageData or
 * PushData. Trader, experience, progress, revive and map-refresh events carry small payloads or
 * none. The file also defines OnChangedCallAttribute, a PropertyAttribute holding a method name.
 */
using System;
using UniRx;
using UnityEngine;

public class GlobalEventManager
{
    /// <summary>
    /// Pairs a Type with the enemies that one push affected.
    /// </summary>
    public class PushData
    {
        public readonly Type Type;
        public readonly EnemyStateBehaviour[] EnemyStateBehaviours;

        public PushData(Type type,EnemyStateBehaviour[] enemies)
        {
            Type = type;
            EnemyStateBehaviours = enemies;
        }
    }

    public Subject<DamageData> OnEnemyPreHitEvent = new Subject<DamageData>();
    public Subject<DamageData> OnEnemyDiedEvent = new Subject<DamageData>();
    public Subject<PushData> OnEnemyPushedEvent = new Subject<PushData>();

    /// <summary>
    /// Holds two counts for a trader event, ItemsCount and ItemsWasBuy.
    /// </summary>
    public class TraiderData
    {
        public readonly int ItemsCount;
        public readonly int ItemsWasBuy;

        public TraiderData(int itemsCount,int itemsWasBuy)
        {
            ItemsCount = itemsCount;
            ItemsWasBuy = itemsWasBuy;
        }
    }
    
    public Subject<TraiderData> OnBuyAllFromTraider = new Subject<TraiderData>();

    public Subject<int> OnExpAdded = new Subject<int>();
    public Subject<int> OnProgressAdded = new Subject<int>();

    /// <summary>
    /// Unit marks events that carry no data.
    /// </summary>
    public Subject<Unit> OnLastChanceRevived = new Subject<Unit>();

    public Subject<Unit> UpdatePOIonMap = new Subject<Unit>();
}

public class OnChangedCallAttribute : PropertyAttribute
{
    public string methodName;

    /// <summary>
    /// Only the name is stored; nothing here checks that such a method exists.
    /// </summary>
    public OnChangedCallAttribute(string methodNameNoArguments)
    {
        methodName = methodNameNoArguments;
    }
}
