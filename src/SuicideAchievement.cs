/*
 * Follows damage the player takes from configured damage sources. Each incomplete setting counts
 * matching hits in the permanent data and unlocks once the count reaches UnlockCount. It completes
 * when the player dies from that source.
 */
using System;
using System.Linq;
using Achievements;
using Models;
using UniRx;

public class SuicideAchievement : Achievement<
	SuicideAchievement.Settings,
	SuicideAchievement.ResetableData,
	SuicideAchievement.PermanentData>
{
	public SuicideAchievement(Settings improvementSettings, ResetableData resetableData, PermanentData improvementPermanentData) : base(improvementSettings, resetableData, improvementPermanentData)
	{ }
	

	public override AchievementOutput[] AchievementOutputs => ImprovementSettings.Settingses.Select(x => x.Output).ToArray();

	public override int GetValueFor(AchievementOutput output) => 0;

	public override void Apply(PlayerStateBehaviour player)
	{
		base.Apply(player);
		
		if (AchievementOutputs.All(x => IsCompleted(x.Id)))
		{
			return;
		}

		foreach (var setting in ImprovementSettings.Settingses.Where(x => !IsCompleted(x.Output.Id)))
		{
			player.OnPreDamage
				.Where(x => x.StatDamageSource == setting.DamageSource)
				.Select(_ =>
				{
					// The count is keyed by output Id and created at zero on first use. The
					// pre-increment returns the new total, so with UnlockCount 3 the third
					// matching hit yields 3 and unlocks, and each later hit calls Unlock again.
					if (!ImprovementPermanentData.Count.ContainsKey(setting.Output.Id))
						ImprovementPermanentData.Count.Add(setting.Output.Id, 0);

					return ++ImprovementPermanentData.Count[setting.Output.Id];
				})
				.Where(x=> x >= setting.UnlockCount)
				.Subscribe(_=> Unlock(setting.Output))
				.AddTo(disposable);

			// Death from the matching source completes the output whether or not the hit count has
			// reached UnlockCount.
			player.OnDied
				.Where(x => x.StatDamageSource == setting.DamageSource)
				.Subscribe(_ => Complete(setting.Output))
				.AddTo(disposable);
		}
	}

	[Serializable]
	public class Settings : AchievementSettings
	{
		[Serializable]
		public class Setting
		{
			public int UnlockCount;
			public DamageSource DamageSource;
			public AchievementOutput Output;
		}

		public System.Collections.Generic.List<Setting> Settingses = new System.Collections.Generic.List<Setting>();
	}

	[Serializable]
	public class ResetableData : AchievementResetableData
	{ }
	   
	[Serializable]
	public class PermanentData : AchievementPermanentData
	{
		public System.Collections.Generic.Dictionary<string,int> Count = new System.Collections.Generic.Dictionary<string, int>();
	}

	[Serializable]
	public class InnerData
	{ }
}
