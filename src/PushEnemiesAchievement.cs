/*
 * Rewards pushing many enemies at once. Each incomplete setting listens to push events, unlocking
 * on a large enough push of any kind. It completes on a large enough push whose type matches the
 * configured buff type.
 */
using System;
using System.Linq;
using Achievements;
using Buffs;
using UniRx;
using UnityEngine;

public class PushEnemiesAchievement : Achievement<
	PushEnemiesAchievement.Settings,
	PushEnemiesAchievement.ResetableData,
	PushEnemiesAchievement.PermanentData>
{
	public PushEnemiesAchievement(Settings improvementSettings, ResetableData resetableData, PermanentData improvementPermanentData) : base(improvementSettings, resetableData, improvementPermanentData)
	{ }

	public override AchievementOutput[] AchievementOutputs => 
		ImprovementSettings.Settingses.Select(x => x.Output).ToArray();

	public override int GetValueFor(AchievementOutput output) => 0;

	public override void Apply(PlayerStateBehaviour player)
	{
		base.Apply(player);

		if (AchievementOutputs.All(x => IsCompleted(x.Id)))
		{
			return;
		}

		foreach (var setting in ImprovementSettings.Settingses.Where(x=> !IsCompleted(x.Output.Id)))
		{
			// Unlock ignores the buff type, but completion needs both the matching type and a
			// count reaching the output's CurrentMaxValue. With UnlockCount 3 and CurrentMaxValue
			// 5, a 4-enemy push of any type unlocks, and a 5-enemy push of the configured type
			// unlocks and completes.
			eventManager.OnEnemyPushedEvent
				.Where(x=> x.EnemyStateBehaviours.Length >= setting.UnlockCount)
				.Do(_=> Unlock(setting.Output))
				.Where(x => x.Type == (Type)setting.BuffType)
				.Where(x => x.EnemyStateBehaviours.Length >= setting.Output.CurrentMaxValue)
				.Subscribe(x => Complete(setting.Output))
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
			/// <summary>
			/// Limited to types deriving from the open generic Buff, and cast to Type for
			/// comparison with the event's Type.
			/// </summary>
			[TypeReferences.Inherits(typeof(Buff<,>))]
			public TypeReferences.TypeReference BuffType;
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
	}

	[Serializable]
	public class InnerData
	{ }
}
