/*
 * Keeps at most one active effect per effect type key. AddEffect skips dead targets unless the
 * effect applies to corpses. If the type is already present, it adds a stack when that effect
 * stacks. Otherwise it enters the new effect and, for timed non-stacking effects, schedules
 * removal through the main thread dispatcher. Removal calls OnExit and then drops the key. Save
 * keeps each effect's base data except the fear player effect, and Load recreates each one at
 * level 1 through AddEffect.
 */
using Communicate;
using Effects.Base;
using Models.Memento;
using System;
using System.Collections;
using System.Linq;
using UniRx;
using UnityEngine;

public class EffectManager : IDisposable
{
    /// <summary>
    /// Total stacks over all active effects.
    /// </summary>
    public int StackCount => EffectDict.Values.Select(x => x.Stacks.AllStacks.Count).Sum();

    public Subject<Effect> OnEffectUpdated = new Subject<Effect>();
    public readonly ReactiveDictionary<string, Effect> EffectDict = new ReactiveDictionary<string, Effect>();

    public readonly ScrObj.RuneSettings RuneSettings;
    public readonly ScrObj.EffectsSettings EffectsSettings;

    private CompositeDisposable disposable = new CompositeDisposable();

    [Zenject.Inject]
    private EffectFactory effectFactory;

    public EffectManager(ScrObj.RuneSettings runeSettings, ScrObj.EffectsSettings effectsSettings)
    {
        RuneSettings = runeSettings;
        EffectsSettings = effectsSettings;
    }

    public void AddEffect(Effect effect, ICommunicate target)
    {
        if (!effect.IsApplyingOnCorpses && target.GetStats().Health.Value <= 0)
            return;
        MyDebug.LogYellow("0");
        OnEffectUpdated.OnNext(effect);
        // For a type already present, a non-stacking newcomer is dropped without entering.
        // OnEffectUpdated has fired either way.
        if (EffectDict.ContainsKey(effect.BaseData.Type))
        {// Эффект уже был наложен
            Effect entry = EffectDict[effect.BaseData.Type];
            MyDebug.LogYellow("1");
            if (entry.Stacks.IsStacking)
            {
                MyDebug.LogYellow("2");
                entry.Stacks.AddStack(effect);
            }
            return;
        }

        // Lets the effect remove itself; the id argument is not used.
        effect.RemoveNow = id => RemoveEffect(effect);
        effect.OnEnter(target);

        EffectDict[effect.BaseData.Type] = effect;
        // A lifetime of 0 or less, or a stacking effect, gets no timed removal here.
        if(effect.BaseData.LifeTime > 0 && !effect.Stacks.IsStacking)
            MainThreadDispatcher.StartCoroutine(RemoveEffectWithDelay(effect, effect.BaseData.LifeTime));
    }
    public IEnumerator RemoveEffectWithDelay(Effect effect, float removeTime)
    {
        yield return new WaitForSeconds(removeTime);
        // The identity check stops an old timer from removing a later effect of the same type.
        if (EffectDict.TryGetValue(effect.BaseData.Type, out Effect current) && current == effect)
            RemoveEffect(effect);
    }
    public void RemoveEffect(Effect effect)
    {
        effect.OnExit();
        EffectDict.Remove(effect.BaseData.Type);
    }
    public void RemoveEffect(string effectId)
    {
        if (EffectDict == null) return;
        if (!EffectDict.TryGetValue(effectId, out Effect effect)) return;

        effect.OnExit();
        EffectDict.Remove(effect.BaseData.Type);
    }
    public bool Contains(Type type)
        => EffectDict.Any(x => x.Value.GetType() == type);
    public void Reset()
    {
        // Keys are copied first because RemoveEffect changes the dictionary while it is being
        // walked.
        foreach (var key in EffectDict.Keys.ToArray())
            RemoveEffect(key);
    }

    public void Dispose()
    {
        Reset();
        disposable?.Dispose();
    }

    public EffectManagerData Save()
    {
        return new EffectManagerData(EffectDict.Values.Where(x => x.GetType() != typeof(Effects.Concrete.FearPlayerEffect)).Select(effect => effect.BaseData).ToList());
    }
    public void Load(EffectManagerData effectManagerData, ICommunicate owner)
    {
        foreach (Effect.Data data in effectManagerData.Effects)
        {
            // Relies on the injected effectFactory field being set before Load runs.
            Effect effect = effectFactory.Create(data, owner, level: 1);
            AddEffect(effect, owner);
        }
    }

}
