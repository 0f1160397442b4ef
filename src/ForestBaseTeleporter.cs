/*
 * Acts only for a player. It reports the final-teleport event with the player's type name, stops
 * all music and restarts the game at the ForestBase location. It then disables the twinkle effect
 * when one is set.
 */
using Managers;
using TelraRix;
using UnityEngine;
using Zenject;

public class ForestBaseTeleporter : MonoBehaviour, IActionable
{
	private SpriteRenderer spriteRenderer;
	private TwinklingSpriteEffect twinklingEffect;

	private LocationManager locationManager;
	private AudioManagerFmod audioManager;

	[Inject]
	private void Init(LocationManager locationManager, AudioManagerFmod audioManager)
	{
		this.locationManager = locationManager;
		this.audioManager = audioManager;
	}

	public void Act(GameObject actor)
	{
		if (!actor.TryGetComponent(out PlayerStateBehaviour player)) return;

		EventManager.SendFinalTeleportUsed(player.GetType().ToString());

		audioManager.StopAllMusic();

		locationManager.RestartTo("ForestBase");

		if (twinklingEffect != null) twinklingEffect.enabled = false;
	}
}
