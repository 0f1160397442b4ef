/*
 * Snapshot of player level and score as ints and health and stamina as floats, all fixed at
 * construction.
 */
using System;
using UnityEngine;

namespace Models.Memento
{
    [System.Serializable]
    public class PlayerStatsData
    {
        public readonly int Level;
        public readonly int Score;

        public readonly float Health;
        public readonly float Stamina;

        public PlayerStatsData(int level, int score, float health, float stamina)
        {
            Level = level;
            Score = score;
            Health = health;
            Stamina = stamina;
        }
    }
}
