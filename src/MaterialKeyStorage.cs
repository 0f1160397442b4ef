/// <summary>
/// String keys for materials and effect assets, grouped into status-effect materials, status effect
/// names and general materials; they must match their targets exactly.
/// </summary>
public sealed class MaterialKeyStorage
{
    public sealed class Effect
    {
        public const string Slowdown = "SlowdownMaterial";
        public const string Electric = "ElectricMaterial";
        public const string Outline = "OutlineMaterial";
        public const string PlayerOutline = "PlayerOutlineMaterial";
        public const string EnemyOutline = "EnemyOutlineMaterial";
        public const string EffectedMaterial = "EffectOnWeapon";
        public const string AddColor = "AddColor";
    }
    
    public sealed class EffectFx
    {
        public const string Bleeding = "fx_bleeding_status";
        public const string Electric = "fx_electric_status";
        public const string Fire = "fx_firing_status";
        public const string Slowdown = "SlowdownDemo";
    }
	
	    public sealed class General
    {
        public const string Pulse = "PulseMaterial";
        public const string DefaultMaterial = "SmartLitMaterial";
    }

}
