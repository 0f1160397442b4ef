using Architecture;
using Models;

namespace Modifiers.Modifiers
{
    /// <summary>
    /// A player's modifier: an effect (EffectId) that goes off in a player state (StateId, see ModifierStateKeyStorage), with a level.
    /// </summary>
    public class Modifier
    {
        /// <summary>
        /// The prefixes turn StateId and EffectId into localization keys, e.g. StateId Dash becomes
        /// Modifiers/States/Dash.
        /// </summary>
        private const string StateKeyPrefix = "Modifiers/States/";
        private const string EffectKeyPrefix = "Modifiers/Effects/";

        public string EffectId { get; }
        public string StateId { get; }
        public int Level { get; }
        public int Rarity { get; }
        public long CreationTime { get; }

        public Modifier(ModifierData data)
        {
            EffectId = data.EffectId;
            StateId = data.StateId;
            Level = data.Level;
            Rarity = data.Rarity;
            CreationTime = data.CreationTime;
        }

        /// <summary>
        /// Round-trips every field, so saving and reloading keeps rarity and creation time.
        /// </summary>
        public ModifierData GetModifierData() => new ModifierData(EffectId, StateId, Level, Rarity, CreationTime);

        /// <summary>
        /// Reads as the state text, a colon, the effect text, then the level number.
        /// </summary>
        public string GetDescription() =>
            $"{LocalizationManager.GetText(StateKeyPrefix + StateId)}: {LocalizationManager.GetText(EffectKeyPrefix + EffectId)} {Level}";
    }
}
