/*
 * Two shock-wave kinds; Far is listed first, so it is the default value.
 */
namespace Projectiles
{
	public enum ShockWaveType
	{
		Far,
		Close
	}
}
