/*
 * Returns the opposite side; any value other than the four listed throws
 * SwitchExpressionException.
 */
using UnityEngine;

public static class SideEx
{
    public static Side ReverseSide(this Side side)
    {
        return side switch
        {
            Side.Left => Side.Right,
            Side.Right => Side.Left,
            Side.Bottom => Side.Top,
            Side.Top => Side.Bottom
        };
    }
}
