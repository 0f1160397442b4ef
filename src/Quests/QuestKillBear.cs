/*
 * A quest with no behaviour of its own; the constructor forwards settings and data to the base
 * Quest, and the nested data classes add nothing.
 */
using System;

namespace Quests
{
    public class QuestKillBear : Quest<QuestKillBear.Settings, QuestKillBear.ResettableData>
    {

        public QuestKillBear(Settings settings, ResettableData questData) : base(settings, questData)
        {

        }

        [Serializable]
        public class Settings : Quests.Settings
        {

        }

        [Serializable]
        public class ResettableData : Quests.ResettableData
        {

        }
    }
}
