/*
 * Counts kills made during one fully charged penetration attack by a configured Rogue player type.
 * The output unlocks at UnlockCount kills and completes at the output's CurrentMaxValue.
 */
using System;
using System.Linq;
using Achievements;
using TypeReferences;
using UniRx;

public class RoguePenetrationKillAchievement : Achievement<
	RoguePenetrationKillAchievement.Settings,
	RoguePenetrationKillAchievement.ResetableData,
	RoguePenetrationKillAchievement.PermanentData>
{
	public RoguePenetrationKillAchievement(Settings improvementSettings, ResetableData resetableData, PermanentData improvementPermanentData) : base(improvementSettings, resetableData, improvementPermanentData)
	{ }

	public override AchievementOutput[] AchievementOutputs => 
		new[] { ImprovementSettings.Output };

	public override int GetValueFor(AchievementOutput output) => 0;


	public override void Apply(PlayerStateBehaviour player)
	{
		base.Apply(player);

		if (AchievementOutputs.All(x => IsCompleted(x.Id)))
		{
			return;
		}

		if (!ImprovementSettings.PlayerTypes.Select(x => x.Type).Contains(player.GetType()))
		{
			return;
		}

		if (player is Rogue rogue)
		{
			var count = 0;
				// count is a local captured by the lambdas and reset at every attack start, even
				// when the charge or weapon check then fails. SelectManyLatest drops the previous
				// attack's kill stream when a new one starts. TakeWhile ends it at the first kill
				// made once the charge is no longer at maximum.
				rogue.OnStartPenetrationAttack
					.Do(_ => count = 0)
					.Where(_ => rogue.Inventory.DynamicWeaponView.Value.AttackCharge.IsMaxValue && rogue.PrimaryWeaponIsAvailable)
					.SelectManyLatest(a => rogue.OnKill.TakeWhile(_ => rogue.Inventory.DynamicWeaponView.Value.AttackCharge.IsMaxValue))
					.Select(_ => ++count)
					.Where(x=> x >= ImprovementSettings.UnlockCount)
					.Do(_=> Unlock(ImprovementSettings.Output))
					.Where(x => x >= ImprovementSettings.Output.CurrentMaxValue)
					.Subscribe(x => Complete(ImprovementSettings.Output))
					.AddTo(disposable);
		}
	}

	[Serializable]
	public class Settings : AchievementSettings
	{
		[Inherits(typeof(PlayerStateBehaviour))]
		public TypeReference[] PlayerTypes;
		public int UnlockCount;

		[UnityEngine.Header("Is for run не используется")]
		public AchievementOutput Output;
	}

	[Serializable]
	public class ResetableData : AchievementResetableData
	{
		public System.Collections.Generic.Dictionary<Type, int> WeaponUpgradeData = new System.Collections.Generic.Dictionary<Type, int>();
	}

	[Serializable]
	public class PermanentData : AchievementPermanentData
	{
	}

	[Serializable]
	public class InnerData
	{ }
}
