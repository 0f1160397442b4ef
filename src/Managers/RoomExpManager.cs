/*
 * Grants experience for exploring rooms each time Zenject calls Initialize and reports every grant
 * through OnAdded. In generated locations the reward scales with the current room's size, and the
 * first room entered is paid together with the second. In other locations outside the base, a flat
 * bonus is paid when the previous call found every room visited. Calls that do not return early
 * finish by recomputing GameManager.IsAllRoomsVisited, which the next call reads.
 */
using System;
using System.Linq;
using Achievements;
using Architecture;
using InsaneScatterbrain.MapGraph;
using UniRx;
using Zenject;

namespace Managers
{
    public class RoomExpManager : IDisposable, IInitializable
    {
        private CompositeDisposable disposable;
        private GameManager gameManager;
        private LocationManager locationManager;
        private MapData mapData;
        private AchievementStorage achievementStorage;
        private MapRoom firstEnteredRoom;

        /// <summary>
        /// Emits the amount of exp added by either reward branch.
        /// </summary>
        public Subject<int> OnAdded = new Subject<int>();
        /// <summary>
        /// Fires only for the flat all-rooms bonus, with the same amount that OnAdded receives.
        /// </summary>
        public Subject<int> OnAllRoomsVisited = new Subject<int>();

        public RoomExpManager(GameManager gameManager, LocationManager locationManager, MapData mapData,
                AchievementStorage achievementStorage)
        {
            this.gameManager = gameManager;
            this.locationManager = locationManager;
            this.mapData = mapData;
            this.achievementStorage = achievementStorage;
            disposable = new CompositeDisposable();
        }

        public void Initialize()
        {
            var roomVisitRewardCount = achievementStorage.AllRoomVisitRewardCount;

            if (locationManager.IsGeneration)
            {
                //When entering a room, the number of visited rooms will be 1
                if (mapData.Rooms.Count(x => x.IsVisited) == 1)
                {
                    // Returning here also skips the IsAllRoomsVisited update at the end of the
                    // method.
                    return;
                }

                //Remembering the first entered room so it is rewarded as well
                if (mapData.Rooms.Count(x => x.IsVisited) == 2)
                {
                    firstEnteredRoom =
                            mapData.Rooms.FirstOrDefault(x => x.IsVisited && x != mapData.CurrentRoom);
                }

                var roomSize = mapData.GetRoomSize(mapData.CurrentRoom);
                // With RoomVisitRewardCount 5, a current room of size 3 and a remembered first
                // room of size 2, expToAdd is 15 + 10 = 25.
                var expToAdd = achievementStorage.RoomVisitRewardCount * roomSize;
                if (firstEnteredRoom != null)
                {
                    var firstRoomSize = mapData.GetRoomSize(firstEnteredRoom);
                    expToAdd += achievementStorage.RoomVisitRewardCount * firstRoomSize;
                    // The field is cleared so the first room is paid only once.
                    firstEnteredRoom = null;
                }

                gameManager.Exp.Value += expToAdd;
                OnAdded.OnNext(expToAdd);
            }
            else if (!locationManager.IsBase && gameManager.IsAllRoomsVisited.Value)
            {
                // IsAllRoomsVisited still holds the previous call's result here, because the
                // recompute below runs after this check. Rooms with a non-null POB are excluded
                // from that recompute.
                gameManager.Exp.Value += roomVisitRewardCount;
                OnAdded.OnNext(roomVisitRewardCount);
                OnAllRoomsVisited.OnNext(roomVisitRewardCount);
            }

            //Check if all rooms are visited
            gameManager.IsAllRoomsVisited.Value = mapData.Rooms.Where(x => x.POB == null).All(x => x.IsVisited);
        }

        public void Dispose()
        {
            firstEnteredRoom = null;
            disposable?.Dispose();
        }
    }
}
