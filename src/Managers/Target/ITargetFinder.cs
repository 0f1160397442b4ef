/*
 * Contract for finding a target from the owner's 2D position, with the current target exposed
 * reactively.
 */
using UnityEngine;

namespace Managers.Target
{
	/// <summary>
	/// T is covariant because it appears only as the TryFindTarget return type.
	/// </summary>
	public interface ITargetFinder<out T>
	{
		TransformReactiveProperty Target { get; }
		T TryFindTarget(Vector2 ownerPosition);
	}
}
