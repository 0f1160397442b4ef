/*
 * Float helpers: the complement 1 - value, and rounding to one decimal place.
 */
using System;

public static class MyFloat
{
    public static float GetInversedPercent(this float value)
    {
        return 1 - value;
    }

    public static float RoundToNearest(this float value)
    {
        var intPart = (int)value;
        var reminder = value - intPart;
        
        // A value with at most one decimal digit is returned as is. For example, 2.5 gives a
        // remainder of 0.5, and 5 equals 5. Otherwise Math.Round applies banker's rounding, so
        // 2.37 becomes 2.4.
        if (reminder * 10 == (int)(reminder * 10))
        {
            return value;
        }
        else
        {
            return (float) Math.Round(value, 1);
        }
    }
}
