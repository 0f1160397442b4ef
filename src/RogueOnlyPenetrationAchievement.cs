/*
 * Tracks whether a configured Rogue player's kills during a generation all happen at full attack
 * charge with PunctureCount above its minimum. Apply records the generation being played in the
 * resetable data. It also listens for penetration attacks, which count as hits, and for Rogue
 * kills that spoil the attempt. A later Apply outside generation completes the output when the
 * attempt holds.
 */
using System;
using System.Linq;
using Achievements;
using Managers;
using TypeReferences;
using UniRx;

public class RogueOnlyPenetrationAchievement : Achievement<
	RogueOnlyPenetrationAchievement.Settings,
	RogueOnlyPenetrationAchievement.ResetableData,
	RogueOnlyPenetrationAchievement.PermanentData>
{
	private readonly LocationManager locationManager;

	public RogueOnlyPenetrationAchievement(Settings improvementSettings, ResetableData resetableData, PermanentData improvementPermanentData, LocationManager locationManager) : base(improvementSettings, resetableData, improvementPermanentData)
	{
		this.locationManager = locationManager;
	}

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

		// The player's exact runtime type must be listed in PlayerTypes. The Rogue check after it
		// supplies the cast.
		if (!ImprovementSettings.PlayerTypes.Select(x => x.Type).Contains(player.GetType()))
		{
			return;
		}

		if (player is Rogue rogue)
		{
			if (!IsUnlocked(ImprovementSettings.Output.Id))
			{
				rogue.OnStartPenetrationAttack
					.Subscribe(_ =>
					{
						Unlock(ImprovementSettings.Output);
						ImprovementSavableData.WasHit = true;
					})
					.AddTo(disposable);
			}

			// Any kill owned by a Rogue made without full charge, or with PunctureCount at its
			// minimum, sets IsNotPenetrationHit. That flag blocks the completion check below.
			eventManager.OnEnemyDiedEvent
				.Where(x => x.Owner != null && x.Owner is Rogue)
				.Where(_ => !rogue.Inventory.DynamicWeaponView.Value.AttackCharge.IsMaxValue || rogue.PunctureCount.IsMinValue)
				.Subscribe(_ =>
				{ 
					ImprovementSavableData.IsNotPenetrationHit = true;
					ImprovementSavableData.WasHit = true;
				})
				.AddTo(disposable);

			if (locationManager.IsGeneration && string.IsNullOrEmpty(ImprovementSavableData.Generation))
			{
				ImprovementSavableData.Generation = locationManager.CurrentGenerationType;
			}

			// Completion is evaluated only when Apply runs. It requires being outside generation,
			// a recorded generation that differs from the current type, at least one hit, and no
			// non-penetration kill.
			if (!locationManager.IsGeneration &&
			    !string.IsNullOrEmpty(ImprovementSavableData.Generation) &&
			    !ImprovementSavableData.Generation.Equals(locationManager.CurrentGenerationType) &&
			    ImprovementSavableData.WasHit &&
			    !ImprovementSavableData.IsNotPenetrationHit)
			{
				Complete(ImprovementSettings.Output);
			}
		}
	}

	[Serializable]
	public class Settings : AchievementSettings
	{
		[Inherits(typeof(PlayerStateBehaviour))]
		public TypeReference[] PlayerTypes;

		[UnityEngine.Header("Is for run не используется")]
		public AchievementOutput Output;
	}

	[Serializable]
	public class ResetableData : AchievementResetableData
	{
		public bool WasHit;
		public bool IsNotPenetrationHit;
		public string Generation;
	}

	[Serializable]
	public class PermanentData : AchievementPermanentData
	{
	}

	[Serializable]
	public class InnerData
	{ }
}
