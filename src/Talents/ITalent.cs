/*
 * Talent contract built on IImprovement<TalentData>. It gives data, name and description, the
 * upgrade check and upgrade, application to a player, and disposal.
 */
using Custom;
using ScrObj;
using UI;

namespace Talents
{
	public interface ITalent : IImprovement<TalentData>
	{
		TalentData GetTalentData();
		void Upgrade();

		string GetDescription();

		string GetTalentName();

		void Apply(PlayerStateBehaviour player);

		void RefreshUpgrade();

		void Dispose();

		bool CanUpgrade();
	}
}
