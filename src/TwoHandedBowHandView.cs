/// <summary>
/// Accepts only two-handed Bow equipment and uses both hands.
/// </summary>
public class TwoHandedBowHandView : HandView
{
    public override int NecessaryHandCount => 2;

    public override bool IsAppropriate(PlayerEquipment equipment)
    {
        return equipment is Bow bow && bow.IsTwoHanded;
    }
}
