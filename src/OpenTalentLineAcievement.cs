/*
 * Tracks talent progress through one configured output, checked each time the talent manager
 * reports its window closing. Apply subscribes only while that output is incomplete, and the
 * subscription lives in the base class's disposable.
 */
using System;
using System.Linq;
using Achievements;
using Managers;
using TypeReferences;
using UniRx;

public class OpenTalentLineAcievement : Achievement<
	OpenTalentLineAcievement.Settings,
	OpenTalentLineAcievement.ResetableData,
	OpenTalentLineAcievement.PermanentData>
{
	private readonly TalentManager talentManager;

	public OpenTalentLineAcievement(Settings improvementSettings, ResetableData resetableData, PermanentData improvementPermanentData, TalentManager talentManager) : base(improvementSettings, resetableData, improvementPermanentData)
	{
		this.talentManager = talentManager;
	}

	public override AchievementOutput[] AchievementOutputs => new[]
	{
		ImprovementSettings.AchievementSetting.Output
	};

	public override int GetValueFor(AchievementOutput output) => 0;

	public override void Apply(PlayerStateBehaviour player)
	{
		base.Apply(player);

		if (AchievementOutputs.All(x => IsCompleted(x.Id)))
		{
			return;
		}

		// On each close, a level above 2 unlocks the output and lets the event continue, and
		// reaching MaxLevel also completes it. For example, with MaxLevel 5, closing at level 3
		// only unlocks, while closing at level 5 unlocks and completes in the same event.
		talentManager.OnWindowClose
			.Where(_ => talentManager.TalentData.Level > 2)
			.Do(_ => Unlock(ImprovementSettings.AchievementSetting.Output))
			.Where(x => talentManager.TalentData.Level == talentManager.MaxLevel)
			.Subscribe(_ => Complete(ImprovementSettings.AchievementSetting.Output))
			.AddTo(disposable);

	}

	[Serializable]
	public class Settings : AchievementSettings
	{
		public Setting AchievementSetting = new Setting();

		[Serializable]
		public class Setting
		{ 
			public AchievementOutput Output;
		}
	}

	

	[Serializable]
	public class ResetableData : AchievementResetableData
	{ }

	[Serializable]
	public class PermanentData : AchievementPermanentData
	{
	}

	[Serializable]
	public class InnerData
	{ }
}
