/*
 * Asset describing a day as an ordered list of phases, each with a duration, lighting gradient,
 * enemy-spawn flag, player-light flag and UI colour.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ScrObj
{
    [CreateAssetMenu(menuName = "Day Cycle/Settings")]
    public class DayCycleSettings : ScriptableObject
    {
        [SerializeField] private List<DayPhaseSettings> phases;

        public List<DayPhaseSettings> Phases => phases;
        /// <summary>
        /// Recomputed on every read; phases of 60, 30 and 90 give 180, and an empty list gives 0.
        /// </summary>
        public float TotalDayDuration => Phases.Select(x => x.duration).Sum();
    }

    [System.Serializable]
    public class DayPhaseSettings
    {
        public float duration = 60f;
        public Gradient lightingIntensityGradient;
        public bool spawnEnemies;
        public bool enablePlayerLight;
        public Color uiColor;
    }
}
