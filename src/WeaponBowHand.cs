/// <summary>
/// Hand view that needs one hand and accepts only bow weapons.
/// </summary>
public class WeaponBowHand : HandView {
    public override int NecessaryHandCount => 1;
    public override bool IsAppropriate(PlayerEquipment equipment) => equipment is BowWeapon;
}
