/*
 * Event paths for the mole enemy, including paired entries for surfacing and burrowing: Up and
 * Down for the mole itself, GroundUp and GroundDown for the ground. PreAttack is a separate entry
 * from Prepare.
 */
namespace KeyStorages.Audio
{
    public class Mole : Enemies
    {
        public const string Attack = "Actors/Enemies/Mole/Attack";
        public const string Coming = "Actors/Enemies/Mole/Coming";
        public const string Damage = "Actors/Enemies/Mole/Damage";
        public const string Death = "Actors/Enemies/Mole/Death";
        public const string Down = "Actors/Enemies/Mole/Down";
        public const string GroundDown = "Actors/Enemies/Mole/GroundDown";
        public const string GroundUp = "Actors/Enemies/Mole/GroundUp";
        public const string PreAttack = "Actors/Enemies/Mole/PreAttack";
        public const string Prepare = "Actors/Enemies/Mole/Prepare";
        public const string Up = "Actors/Enemies/Mole/Up";
    }
}
