using System.IO;
using System.Linq;
using Achievements;
using StandIn;
using UniRx;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>Issue 14's rules of improvements, economy, quests and achievements, through the booted game's classes.</summary>
    public class EconomyRulesTests
    {
        private static void Start(string dataFolder = null)
        {
            Host.Program.Boot(dataFolder ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName()));
            Engine.Step(2);
        }

        private static T Project<T>() => ProjectContext.Instance.Container.Resolve<T>();

        [Fact]
        public void TheAchievementStorageHoldsEachAchievementClassAndTheManagerStaysOpen()
        {
            Start();
            var classes = typeof(IAchievement).Assembly.GetTypes()
                .Count(t => !t.IsAbstract && typeof(IAchievement).IsAssignableFrom(t));
            var manager = Project<AchievementManager>();
            var closed = false;
            manager.OnAchievementCompleted.Subscribe(_ => { }, () => closed = true);

            Assert.Equal(classes, Project<AchievementStorage>().Settings.Count);
            Assert.Equal(classes, manager.Achievements.Count(a => a != null));
            Assert.False(closed);
        }
    }
}
