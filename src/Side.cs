/// <summary>The side of a room an exit is on; the number is the exit's direction type from the map generation.</summary>
public enum Side
{
    /// <summary>
    /// Opposite sides differ by 2: Left 0 and Right 2, Bottom 1 and Top 3.
    /// </summary>
    Left = 0,
    Bottom = 1,
    Right = 2,
    Top = 3
}
