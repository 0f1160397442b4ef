/*
 * Serializable critical-hit pair; the constructor stores its percent argument as Chance.
 */
using System;

[Serializable]
public class CritData
{
    public float Multiplier;
    public int Chance;

    public CritData(float multiplier, int percent)
    {
        Multiplier = multiplier;
        Chance = percent;
    }
}
