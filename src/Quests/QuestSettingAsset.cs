using System.Collections.Generic;
using Architecture;
using TypeReferences;
using UnityEngine;

namespace Quests
{
    /// <summary>A set of side quests: the game stages and the generation scene where they are offered, and the scene
    /// whose entry checks whether all of them are done.</summary>
    [CreateAssetMenu(fileName = "QuestSettingAsset", menuName = "Quests/Setting Asset")]
    public class QuestSettingAsset : ScriptableObject
    {
        public bool QuestsEnabled = true;
        /// <summary>
        /// Field names stay as spelled, since renaming a serialized field drops its value in
        /// existing assets.
        /// </summary>
        public List<GameStage> AvaliableStages = new List<GameStage>();
        public string AvaliableGeneration = "";
        public string CompleteScene = "";
        /// <summary>
        /// Each entry references a quest type.
        /// </summary>
        public List<TypeReference> Quests = new List<TypeReference>();
    }
}
