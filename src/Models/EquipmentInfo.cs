using Models.Memento;

namespace Models
{
    // An equipment asset together with the saved state (level, slot, perk) of one piece of it.
    public readonly struct EquipmentInfo
    {
        /// <summary>
        /// Empty is the default value, with both fields at their defaults.
        /// </summary>
        public static EquipmentInfo Empty => default;

        public readonly EquipmentData data;
        public readonly PlayerEquipment settings;

        public EquipmentInfo(EquipmentData data, PlayerEquipment settings)
        {
            this.data = data;
            this.settings = settings;
        }
    }
}
