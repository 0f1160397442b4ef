/*
 * Perk contract built on IImprovement<PerkData>. It covers perk data and display text with a value
 * and measure, raising and lowering the upgrade level, applying to a player, and disposal. It also
 * exposes a subject that emits the changed perk itself.
 */
using Custom;
using ScrObj;
using UI;
using UI.PopUp;
using UniRx;
using UnityEngine;

namespace Perks
{
	public interface IPerk : IImprovement<PerkData>
	{
		PerkData GetPerkData();

		float DescriptionValue { get; }

		string Measure { get; }

		string Description { get; }

		string Name { get; }

		Sprite Icon { get; }

		string GetDescription();

		void Upgrade();

		void Downgrade();

		void Apply(PlayerStateBehaviour player);

		void RefreshUpgrade();

		void Dispose();

		bool CanUpgrade();

		Subject<IPerk> OnAnyChange { get; set; }

		bool IsWorking { get; }
	}
}
