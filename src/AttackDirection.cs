/// <summary>
/// The swing of a melee attack. The weapon's animator reads it as the float "direction" (the enum's value) and the
/// trail plays "Show" + its name; a swing alternates Forward / Backward (see <see cref="MyAttackDirection.GetOpposite"/>).
/// </summary>
public enum AttackDirection
{
    /// <summary>
    /// Sent to the animator as int values, so reordering members changes which animation plays.
    /// </summary>
    Forward,
    Backward,
    Thrust,
    ThrustClose,
    Back,
    Inside,
    Outside
}
