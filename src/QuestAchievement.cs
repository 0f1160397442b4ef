/*
 * Links achievements to quest completion. Each incomplete setting names a group of quest IDs and
 * may unlock at once from the current location. It unlocks when a quest completes and completes
 * once every quest in its group is done.
 */
using System;
using System.Linq;
using Achievements;
using Managers;
using Quests;
using UniRx;

public class QuestAchievement : Achievement<
	QuestAchievement.Settings,
	QuestAchievement.ResetableData,
	QuestAchievement.PermanentData>
{
	private readonly QuestManager questManager;
	private readonly LocationManager locationManager;

	public QuestAchievement(Settings improvementSettings, ResetableData resetableData, PermanentData improvementPermanentData, QuestManager questManager, LocationManager locationManager) : base(improvementSettings, resetableData, improvementPermanentData)
	{
		this.questManager = questManager;
		this.locationManager = locationManager;
	}
	public override AchievementOutput[] AchievementOutputs => 
		ImprovementSettings.Settingses.Select(x => x.Output).ToArray();
	public override int GetValueFor(AchievementOutput output) => 0;

	/// <summary>
	/// Array Equals compares references, so this finds the setting whose own QuestIDs array is
	/// passed in, as the completion handler below does.
	/// </summary>
	private AchievementOutput GetOutput(string[] questID) =>
		ImprovementSettings.Settingses.FirstOrDefault(x => x.QuestIDs.Equals(questID))?.Output;
	
	/// <summary>
	/// Returns the output of the first setting that lists the quest ID, or null when none lists it.
	/// </summary>
	private AchievementOutput GetOutput(string questID) =>
		ImprovementSettings.Settingses.FirstOrDefault(x => x.QuestIDs.Contains(questID))?.Output;

	public override void Apply(PlayerStateBehaviour player)
	{
		base.Apply(player);

		if (AchievementOutputs.All(x => IsCompleted(x.Id)))
		{
			return;
		}

		foreach (var setting in ImprovementSettings.Settingses.Where(x => !IsCompleted(x.Output.Id)))
		{
			if (!IsUnlocked(setting.Output.Id) && setting.UnlockType == Settings.UnlockType.Location)
				if (locationManager.CurrentGenerationType == setting.Location)
						Unlock(setting.Output);
			
			// SelectManyLatest follows only the newest non-null current quest, so completions from
			// a replaced quest no longer arrive. There is one such chain per remaining setting, so
			// a single quest completion reaches Unlock once per chain. Each chain then checks
			// whether its own group is all completed.
			questManager.CurrentQuest
				.Where(x => x != null) 
					.SelectManyLatest(x => x.OnCompleted)
					.Do(x=> Unlock(GetOutput(x)))
					.Where(_ => questManager.AllQuestsCompleted(setting.QuestIDs))
				.Subscribe(_ => Complete(GetOutput(setting.QuestIDs)))
				.AddTo(disposable);
		}
	}

	[Serializable]
	public class Settings : AchievementSettings
	{
		[Serializable]
		public class Setting
		{
			private string[] ids => QuestIDStorage.QuestIDs;
			private string[] locations => SceneKeyStorage.Scenes;
			public string[] QuestIDs;
			public UnlockType UnlockType;
			public string Location;
			public int Count;
			public AchievementOutput Output;
		}

		public enum UnlockType
		{
			Count,
			Location,
		}

		public System.Collections.Generic.List<Setting> Settingses = new System.Collections.Generic.List<Setting>();
	} 
	
	[Serializable]
	public class ResetableData : AchievementResetableData
	{ }

	[Serializable]
	public class PermanentData : AchievementPermanentData
	{ }

	[Serializable]
	public class InnerData
	{ }
}
