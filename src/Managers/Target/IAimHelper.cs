/*
 * Contract that decides from a target direction and a look direction whether aim help is used.
 */
using UnityEngine;

namespace Managers.Target
{
	public interface IAimHelper
	{
		bool IsUseHelp(Vector2 targetDirection, Vector2 lookDirection);
	}
}
