/*
 * Tracks a quest of activating a set number of stones spread across quest rooms. SetQuestToMap
 * marks Requested rooms. Each Apply in a quest room requests one more stone spawn until Requested
 * stones have been spawned. Every stone action advances progress through UpdateQuest and rewrites
 * the title. When the quest completes, amber drops from the last stone touched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Architecture;
using Managers;
using Models;
using TypeReferences;
using UniRx;
using UnityEngine;

namespace Quests
{
    public class IgniteForgeQuest : Quest<IgniteForgeQuest.Settings, IgniteForgeQuest.ResettableData>
    {
        private PlayerStateBehaviour player;
        private List<StoneData> stoneDatas;
        private QuestableStone stone;

        public IgniteForgeQuest(Settings settings, ResettableData questData) : base(settings, questData)
        {
            ResettableQuestData.RoomsCount = QuestSettings.Requested;

            // ToList copies the settings array into a list held by this quest.
            stoneDatas = QuestSettings.StoneDatas.ToList();
        }

        public override void UpdateTitle()
        {
            var title = LocalizationManager.GetText(QuestSettings.LocalizatonKeyName) + "";

            // Progress is shown only after the first stone, for example "name: 2/5"; the UI status
            // is pushed on every refresh.
            if (ResettableQuestData.Progress > 0)
                title += $": {ResettableQuestData.Progress}/{QuestSettings.Requested}";

            onUI.OnNext(QuestStatus.ShowWithoutAnimation);
            questTitle.Value = title;
        }

        public override void Apply(PlayersManager playersManager)
        {
            base.Apply(playersManager);
            player = playersManager.Player;

            // SpawnedStones caps spawns at Requested across all rooms, so revisiting quest rooms
            // after that point adds no more stones.
            if (player.MapData.CurrentRoom.IsQuestRoom && ResettableQuestData.SpawnedStones < QuestSettings.Requested)
            {
                ResettableQuestData.MapGraphInputId = QuestSettings.MapGraphInputId;
                ResettableQuestData.SpawnedStones++;
            }

            player.OnObjectAction.Where(x => x is QuestableStone).Select(x => x as QuestableStone).Subscribe(x =>
            {
                // The stone is stored for the completion handler below, which drops amber from it.
                stone = x;
                UpdateQuest();

                questTitle.Value =
                    $"{LocalizationManager.GetText(QuestSettings.LocalizatonKeyName)}: {ResettableQuestData.Progress}/{QuestSettings.Requested}";
            }).AddTo(disposable);

            // Tied to disposable like the other handlers, so it lives only as long as this
            // application.
            OnCompleted.Subscribe(_ =>
            {
                DropAmber(stone.transform, player.transform.position - stone.transform.position);
            }).AddTo(disposable);
        }

        /// <summary>
        /// Returns a random stone look from the list copied out of the settings.
        /// </summary>
        public StoneData GetUniqueData()
        {
            return stoneDatas.GetRandomElement();
        }

        public override void SetQuestToMap(InsaneScatterbrain.MapGraph.MapRoom[] rooms)
        {
           
            var markedRooms = new List<InsaneScatterbrain.MapGraph.MapRoom>();

            // Excluding rooms already marked yields Requested distinct random rooms.
            for (var i = 0; i < ResettableQuestData.RoomsCount; i++)
            {
                var room = rooms.Where(x => !markedRooms.Contains(x)).GetRandomElement();
                markedRooms.Add(room);
                room.IsQuestRoom = true;
            }
        }

        [Serializable]
        public class Settings : Quests.Settings
        {
            [Inherits(typeof(Effects.Base.Effect))] public TypeReference EffectKey;
            public StoneData[] StoneDatas;
        }

        [Serializable]
        public class ResettableData : Quests.ResettableData
        {
            public int SpawnedStones;
        }

        [Serializable]
        public class StoneData
        {
            public Sprite HeadSprite;
            public Sprite ActiveHeadSprite;
            public Sprite GroundSprite;
        }
    }
}
