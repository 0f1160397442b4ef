/*
 * Builds Effect instances through a Zenject container, pairing each effect class with a settings
 * data object raised to the requested level and with an ICommunicate owner. The Type and string
 * overloads look up settings and pass them to the data overload, which levels the object returned
 * by data.Clone before instantiating. The long Type overload also scales values by rarity and
 * writes them into the data. Exceptions inside either try block are logged and the caller gets
 * null instead.
 */
using System;
using System.Collections.Generic;
using Communicate;
using Effects.Base;
using ScrObj;
using UnityEngine;
using Zenject;

public class EffectFactory
{
    private EffectsSettings settings;
    private Managers.ResourcesManager resources;
    private DiContainer container;

    public EffectFactory(EffectsSettings settings, Managers.ResourcesManager resources, DiContainer container)
    {
        this.settings = settings;
        this.resources = resources;
        this.container = container;
    }
    
    public Effect Create(Type effectId, int level, float startValue, float incrementValue, float lifeTime, Rarity rarity, ICommunicate owner)
    {
        // Rarity.None keeps the passed values. Otherwise the start value takes the full multiplier
        // and the increment a rounded, smaller one. A multiplier of 3 gives start ×3 and increment
        // ×Round(2) = ×2, while multipliers of 1 or 2 both round to ×1 for the increment.
        if (rarity != Rarity.None)
        {
            var rarityValue = rarity.GetValue();
            startValue *= rarityValue;
            incrementValue *= Mathf.Round(rarityValue / 1.5f);
        }
        
        var data = settings.GetSettings(effectId);
        
        // Calls LvlUp once per missing level, starting from the data's stored level. Data already
        // at or above the requested level is left unchanged.
        for (int i = data.Level; i < level; i++)
        {
            data.LvlUp();
        }
        
        data.ChangeValuesFromFactory(startValue, incrementValue, lifeTime);
        
        try
        {
            // Zenject matches these extra arguments by type: the data under its runtime type and
            // the owner under ICommunicate.
            return (Effect)container.InstantiateExplicit(effectId, 
                new List<TypeValuePair>()
                {
                    new (data.GetType(), data),
                    new (typeof(ICommunicate), owner),
                });
        }
        catch (Exception e)
        {
            Debug.LogError("Cant create effect from type: " + data.Type);
            Debug.LogException(e);
            return null;
        }
    }
    
    public Effect Create(Type effectId, int level, ICommunicate owner = null)
    {
        var data = settings.GetSettings(effectId);
        return Create(data, owner, level);
    }
    
    public Effect Create(string effectId, int level, ICommunicate owner)
    {
        // Type.GetType resolves the name, so it must be one the runtime can find from this
        // assembly, or an assembly-qualified name.
        return Create(Type.GetType(effectId), level, owner);
    }
    
    public Effect Create(Effect.Data data, ICommunicate owner = null, int level = 1)
    {
        try
        {
            var newData = data.Clone;
            for (int i = newData.Level; i < level; i++)
            {
                newData.LvlUp();
            }

            // The class to create comes from the data's Type string, not from a Type argument.
            return (Effect)container.InstantiateExplicit(Type.GetType(data.Type), 
                new List<TypeValuePair>()
                {
                    new (newData.GetType(), newData),
                    new (typeof(ICommunicate), owner),
                });
        }
        catch (Exception e)
        {
            Debug.LogError("Cant create effect from type: " + data.Type);
            Debug.LogException(e);
            return null;
        }
    }
}
