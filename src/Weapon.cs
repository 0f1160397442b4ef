// The melee weapon asset under the name the views, hands and projectiles use.
public class Weapon : ScrObj.PlayerEquipments.DamagingEquipments.Weapon
{
}
