// The "Projectiles.Arrows.Ultimate" namespace: the Warrior's jump perks and the Miner name it in a using, though nothing
// of it is left that they use (the ultimates live in ScrObj.PlayerEquipments.DamagingEquipments). Declared empty so the
// using holds.
namespace Projectiles.Arrows.Ultimate
{
}
