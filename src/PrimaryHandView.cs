/// <summary>
/// Accepts one-handed Weapon or BowWeapon equipment and uses a single hand.
/// </summary>
public class PrimaryHandView : HandView
{ 
    public override int NecessaryHandCount => 1;

    public override bool IsAppropriate(PlayerEquipment equipment)
    {
        return (equipment is Weapon || equipment is BowWeapon) && !equipment.IsTwoHanded;
    }
}
