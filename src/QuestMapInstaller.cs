/*
 * Places the current quest on the generated map and starts it. The constructor's Init does nothing
 * without a current quest; a World quest gets rooms through SetToMapRoom, with errors logged and
 * ending Init before the start subscription, and other quests start at once. Later,
 * TryStartCurrentQuest sends through the startQuest subject to StartQuest, which applies the quest
 * unless it has failed or already started, then reports the quest's map graph input id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InsaneScatterbrain.MapGraph;
using Managers;
using Quests;
using UniRx;
using UnityEngine;

#nullable enable
public class QuestMapInstaller : IDisposable
{
    private UniRx.CompositeDisposable disposable = new UniRx.CompositeDisposable();
    private UniRx.Subject<UniRx.Unit> startQuest = new UniRx.Subject<UniRx.Unit>();

    private MapData mapData;
    private QuestManager questManager;
    private PlayersManager playersManager;
    private LocationManager locationManager;

    /// <summary>
    /// Rebuilt on every access, sorted by ascending interest point count.
    /// </summary>
    private MapRoom[] AllRooms => mapData.Rooms
        .OrderBy(x => x.InterestPoints.Count)
        .ToArray();

    /// <summary>
    /// Read fresh each time, so every method sees the quest manager's current value.
    /// </summary>
    private IMission CurrenQuest => questManager.CurrentQuest.Value;

    public QuestMapInstaller(MapData mapData, QuestManager questManager, PlayersManager playersManager, LocationManager locationManager)
    {
        this.mapData = mapData;
        this.questManager = questManager;
        this.playersManager = playersManager;
        this.locationManager = locationManager;

        Init();
    }

    public void Dispose()
    {
        disposable?.Dispose();
    }

    private void Init()
    {
        if (CurrenQuest == null)
            return;

        if (CurrenQuest.Place == QuestPlace.World)
        {
            try
            {
                SetToMapRoom(CurrenQuest);
            }
            catch (Exception ex)
            {
                Debug.LogWarning("Quests Error! : " + ex);
                return;
            }
        }
        else
        {
            StartQuest();
        }

        // Skipped when placement threw, so later start requests don't apply the quest.
        startQuest.Subscribe(_ => StartQuest())
            .AddTo(disposable);
    }

    private void StartQuest()
    {
        if (CurrenQuest.ResettableData.IsFailed)
            return;

        if(!CurrenQuest.ResettableData.IsStarted)
            CurrenQuest.Apply(playersManager);
    }

    public bool TryStartCurrentQuest(out string mapGraphInputId)
    {
        if (CurrenQuest != null)
        {
            startQuest.OnNext(Unit.Default);
            // Read after OnNext so an id set during Apply is the one returned.
            mapGraphInputId = CurrenQuest.ResettableData.MapGraphInputId;
            return true;
        }

        mapGraphInputId = "";
        return false;
    }

    private void SetToMapRoom(IMission quest)
    {
        // A failed or started quest keeps the rooms it already has.
        if (CurrenQuest != null)
            if (CurrenQuest.ResettableData.IsFailed || CurrenQuest.ResettableData.IsStarted)
                return;

        List<MapRoom> avaliableRooms = new List<MapRoom>();

        // Blank rooms have no interest points and no POB; all of them are offered first.
        IEnumerable<MapRoom> BlankRooms = AllRooms
            .Where(x => x.InterestPoints.IsEmpty() && x.POB == null);
        avaliableRooms.AddRange(BlankRooms);

        // Tops up with random distinct rooms that have interest points, e.g. RoomsCount 4 with 1
        // blank room adds 3.
        if (quest.ResettableData.RoomsCount > avaliableRooms.Count)
        {
            int NeedRoomsCount = quest.ResettableData.RoomsCount - avaliableRooms.Count;

            IEnumerable<MapRoom> TaggedRooms = AllRooms
                .Where(x => !x.InterestPoints.IsEmpty());

            for (int i = 0; i < NeedRoomsCount; i++)
            {
                MapRoom room = TaggedRooms
                    .Where(x => !avaliableRooms.Contains(x))
                    .GetRandomElement();

                avaliableRooms.Add(room);
            }
        }

        // All blank rooms are passed even when there are more than RoomsCount; the quest picks its
        // rooms from them.
        quest.SetQuestToMap(avaliableRooms.ToArray());
    }
}
