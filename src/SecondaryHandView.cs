/// <summary>
/// Accepts one-handed Bow or Shield equipment and uses a single hand.
/// </summary>
public class SecondaryHandView : HandView
{
    public override int NecessaryHandCount => 1;

    public override bool IsAppropriate(PlayerEquipment equipment)
    {
        return (equipment is Bow || equipment is Shield) && !equipment.IsTwoHanded;
    }
}
