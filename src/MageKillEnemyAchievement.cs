/*
 * Turns enemy encounters into achievement progress. Each setting that is not yet completed gets an
 * output that unlocks from the current location or from hitting an enemy of the configured type.
 * That output completes when such an enemy dies. Apply does all the wiring, and every subscription
 * goes into the base class's disposable, so the handlers live only as long as that container does.
 */
using System;
using System.Linq;
using Achievements;
using Managers;
using TypeReferences;
using UniRx;

public class MageKillEnemyAchievement : Achievement<
	MageKillEnemyAchievement.Settings,
	MageKillEnemyAchievement.ResetableData,
	MageKillEnemyAchievement.PermanentData>
{
	private readonly LocationManager locationManager;

	public MageKillEnemyAchievement(Settings improvementSettings, ResetableData resetableData, PermanentData improvementPermanentData, LocationManager locationManager) : base(improvementSettings, resetableData, improvementPermanentData)
	{
		this.locationManager = locationManager;
	}

	public override AchievementOutput[] AchievementOutputs => ImprovementSettings.Settingses.Select(x => x.Output).ToArray();

	public override int GetValueFor(AchievementOutput output) => 0;

	public override void Apply(PlayerStateBehaviour player)
	{
		base.Apply(player);

		// Returns before subscribing anything once every output is completed. With no settings,
		// All is true on the empty array, so it returns then too.
		if (AchievementOutputs.All(x => IsCompleted(x.Id)))
		{
			return;
		}

		foreach (var setting in ImprovementSettings.Settingses.Where(x => !IsCompleted(x.Output.Id)))
		{
			// The location unlock is checked once, when Apply runs. If the setting is already
			// unlocked or uses Hit, the else branch wires hit-based unlocking instead.
			if (!IsUnlocked(setting.Output.Id) && setting.UnlockType == Settings.UnlockType.Location)
			{
				if (locationManager.CurrentGenerationType == setting.Location)
				{
					Unlock(setting.Output);
				}
			}
			else
			{
				eventManager.OnEnemyPreHitEvent
					.Where(x =>
						x != null &&
						x.Owner != null &&
						x.Owner.GetType() == setting.EnemyType.Type)
					.Subscribe(x => Unlock(setting.Output))
					.AddTo(disposable);
			}

			// Completion is subscribed for every remaining setting, whatever its UnlockType. It
			// compares exact runtime types, so an enemy of a subclass of the configured type does
			// not count.
			eventManager.OnEnemyDiedEvent
				.Where(x => x != null && x.Owner != null && x.Owner.GetType() == setting.EnemyType.Type)
				.Subscribe(x => Complete(setting.Output))
				.AddTo(disposable);
		}
	}

	[Serializable]
	public class Settings : AchievementSettings
	{
		public System.Collections.Generic.List<Setting> Settingses = new System.Collections.Generic.List<Setting>();

		[Serializable]
		public class Setting
		{
			[Inherits(typeof(EnemyStateBehaviour))]
			public TypeReference EnemyType;
			public UnlockType UnlockType;
			public string Location;
			public AchievementOutput Output;
		}

		public enum UnlockType
		{
			Hit,
			Location,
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
