/*
 * Saved talent level, where GetCoefficient scales a per-level amount linearly: 0.1 at level 3 is
 * 0.3.
 */
using Custom;

namespace Talents
{
    [System.Serializable]
    public class TalentData:ImprovementData
    {
        public int Level = 0;
        public int MaxLevel;

        public float GetCoefficient(float value)
        {
            return value * Level;
        }
    }
}
