/*
 * Sign-to-unit and nearest-multiple helpers.
 */
using UnityEngine;

public static class MyNumber
{
    public static float ToNearestOne(this float number)
    {
        return number >= 0 ? 1 : -1;
    }

    public static int GetClosestInteger(int number, int divider)
    {
        var lowInt = number - (number % divider);
        var hightInt = number + divider - (number % divider);
        
        // For number 17 and divider 5, the candidates are 15 and 20, and 17 picks 15. 18 picks 20.
        // A tie such as 10 and 4 keeps the lower value, 8.
        if (number - lowInt > hightInt - number)
        {
            return hightInt;
        }

        return lowInt;
    }
}
