/*
 * Ends a main quest once the player reaches its final scene. On each Apply, if the location
 * manager's current generation type equals the configured CompleteScene, the quest completes and
 * skips the base setup; otherwise the base Quest applies normally. The configured scene list and
 * final scene are exposed through the IMainQuest members.
 */
using Managers;

namespace Quests
{
    public class SwampQuest : Quest<SwampQuest.Settings, SwampQuest.ResettableData>, IMainQuest
    {
        private LocationManager locationManager;

        public string[] AvaliableScenes => QuestSettings.AvaliableScenes;
        public string CompleteScene => QuestSettings.CompleteScene;

        public SwampQuest(Settings settings, ResettableData questData, LocationManager locationManager) : base(settings, questData)
        {
            this.locationManager = locationManager;
        }

        public override void Apply(PlayersManager playersManager)
        {
            // Returning right after CompleteQuest keeps base.Apply from running in the final
            // scene.
            if (locationManager.CurrentGenerationType.Equals(QuestSettings.CompleteScene))
            {
                CompleteQuest();
                return;
            }
            
            base.Apply(playersManager);
        }

        [System.Serializable]
        public class Settings : Quests.Settings
        {
            public string[] AvaliableScenes;
            public string CompleteScene;

            private string[] scenes => SceneKeyStorage.Scenes;
        }

        [System.Serializable]
        public class ResettableData : Quests.ResettableData
        {

        }
    }
}
