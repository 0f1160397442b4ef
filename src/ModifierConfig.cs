/*
 * Data holder for a chance and a value, each split into start and increment fields. The
 * two-argument constructor leaves both chances at zero.
 */
using UnityEngine;

public class ModifierConfig
{
    public int StartChance;
    public int IncrementChance;
    public float StartValue;
    public float IncrementValue;

    public ModifierConfig()
    {
        
    }

    public ModifierConfig(float startValue, float incrementValue)
    {
        StartValue = startValue;
        IncrementValue = incrementValue;
    }
}
