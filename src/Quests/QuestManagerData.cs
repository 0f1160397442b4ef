/*
 * Serializable holder that maps string keys to per-quest ResettableQuestData objects and starts
 * empty.
 */
using System.Collections.Generic;
using Architecture;
using Managers;
using UnityEngine;
using Zenject;

namespace Quests
{
    [System.Serializable]
    public class QuestManagerData
    {
        public Dictionary<string, ResettableQuestData> ResettableDatas = new Dictionary<string, ResettableQuestData>();
    }
}
