/*
 * Immutable, serializable snapshot of a hero's run: health, two damage values with separate crit
 * settings, speed and stamina speed, fury, score, modifiers, starting effects, difficulty, current
 * scene and map event, and progress in three areas. The full constructor copies each argument into
 * the field of the same name; arrays and CritData objects are stored by reference, so later
 * changes to those objects show through the snapshot.
 */
using System;
using Effects.Base;
using Models;

[Serializable]
public class CurrentData
{
    public readonly float Health;
    public readonly float MaxHealth;
    public readonly float Damage;
    public readonly float Damage2;
    public readonly CritData CritData;
    public readonly CritData CritData2;
    public readonly float Speed;
    public readonly float StaminaSpeed;
    public readonly float Fury;
    public readonly float FuryDuration;
    public readonly int Score;
    public readonly ModifierData[] Modifiers;
    public readonly Effect.Data[] StartEffects;
    public readonly int Difficulty;
    public readonly string CurrentScene;
    public readonly string CurrentMapEvent;

    public readonly int ForestProgress;
    public readonly int GraveProgress;
    public readonly int SwampProgress;

    /// <summary>
    /// Leaves each field at its type default: zero for numbers, and null for the arrays, CritData
    /// and strings.
    /// </summary>
    public CurrentData() { }

    public CurrentData(
        float health, 
        float maxHealth, 
        float damage, 
        float damage2, 
        CritData critData, 
        CritData critData2,
        float speed,
        float staminaSpeed,
        float fury,
        float furyDuration,
        int score,
        ModifierData[] modifiers,
        Effect.Data[] startEffects,
        int difficulty,
        string currentScene,
        string currentMapEvent,
        int forestProgress,
        int graveProgress,
        int swampProgress)
    {
        Health = health;
        MaxHealth = maxHealth;
        Damage = damage;
        Damage2 = damage2;
        CritData = critData;
        CritData2 = critData2;
        Speed = speed;
        StaminaSpeed = staminaSpeed;
        Fury = fury;
        FuryDuration = furyDuration;
        Score = score;
        Modifiers = modifiers;
        StartEffects = startEffects;
        Difficulty = difficulty;
        CurrentScene = currentScene;
        CurrentMapEvent = currentMapEvent;
        ForestProgress = forestProgress;
        GraveProgress = graveProgress;
        SwampProgress = swampProgress;
    }
}
