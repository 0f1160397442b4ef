/// <summary>
/// Accepts only two-handed Weapon equipment and uses both hands.
/// </summary>
public class TwoHandedPrimaryHandView : HandView
{
    public override int NecessaryHandCount => 2;

    public override bool IsAppropriate(PlayerEquipment equipment)
    {
        return equipment is Weapon weapon && weapon.IsTwoHanded;
    }
}
