/*
 * Pulls loot toward the player once they are within magnet range. Every 250 ms it checks a radius
 * of overlapRadius times ExpMagnetRadius, e.g. 1 × 3 = 3 units. If no player is found, target
 * becomes null and the loot stops moving.
 */
using System;
using UniRx;
using UnityEngine;
using Zenject;

public class FollowedLoot : MonoBehaviour
{
	private float overlapRadius = 1f;
	
	private float speed = 5f;
	
	private Transform target;
	
	[Inject]
	private Managers.PlayersManager playersManager;
	
	private void Start()
	{
		Observable.Interval(TimeSpan.FromMilliseconds(250))
			.Select(_ => Physics2D.OverlapCircle(gameObject.transform.position,
				overlapRadius * playersManager.Player.StatsManagerPlayer.ExpMagnetRadius.Value, 
				LayerMask.GetMask("Player"))).Select(collider => collider == null ? null : collider.transform)
			.Subscribe(x => target = x).AddTo(this);
		Observable.EveryUpdate().Where(_ => target != null).Subscribe(_ =>
		{
			transform.position = Vector3.MoveTowards(transform.position, target.position, speed * Time.deltaTime);
		}).AddTo(this);
	}
}
