/*
 * Top-level save snapshot for a slot, holding the current run's resettable data and the data that
 * persists across runs, stamped with its creation time and a version string.
 */
using System;
using UnityEngine;

namespace Models.Memento
{
    [System.Serializable]
    public class GameData
    {
        public readonly int SaveSlot;
        public readonly long TimeStamp;
        /// <summary>
        /// This default is replaced by the constructor's version argument.
        /// </summary>
        public readonly string Version = "1.0";

        public ResettableGameData ResettableGameData { get; private set; }
        public PermanentGameData PermanentGameData { get; private set; }

        public GameData(int saveSlot, ResettableGameData resettableGameData, PermanentGameData permanentGameData,
            string version)
        {
            SaveSlot = saveSlot;
            // Unix time in milliseconds at the moment of construction.
            TimeStamp = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            ResettableGameData = resettableGameData;
            PermanentGameData = permanentGameData;
            Version = version;
        }

        /// <summary>
        /// True drops the whole resettable block; false keeps it and clears only its player data,
        /// which requires ResettableGameData to be non-null.
        /// </summary>
        public void DeleteResettableData(bool isAll = true)
        {
            if (isAll)
            {
                ResettableGameData = null;
                return;
            }
            ResettableGameData.DeletePlayerData();
        }
    }
}
