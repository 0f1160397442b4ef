/// <summary>
/// Extension that returns an attack direction's opposite.
/// </summary>
public static class MyAttackDirection
{
    public static AttackDirection GetOpposite(this AttackDirection direction)
    {
        // Only Backward gives Forward; every other value gives Backward.
        return direction == AttackDirection.Backward ? AttackDirection.Forward : AttackDirection.Backward;
    }
}
