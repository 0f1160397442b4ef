/*
 * A bow ultimate that fires shootCount volleys through a ShotgunShootLogic, one every
 * shootInterval seconds. It uses a UniRx timer stored in the base class's disposables, so Dispose
 * cancels any shots still pending.
 */
using ScrObj.PlayerEquipments.DamagingEquipments.ShootLogic;
using System;
using UniRx;
using UnityEngine;
using Zenject;

[CreateAssetMenu(fileName = "ShotgunUltimate", menuName = "Weapon ultimates/ShotgunBow")]
public class ShotgunBowUltimate : WeaponUltimate
{
	[SerializeField] private int shootCount = 4;
	[SerializeField] private float shootInterval = 0.3f;
	[SerializeField] private ShotgunShootLogic shootLogic;

	/// <summary>
	/// Four shots at 0.3 s give 1.2 s, which is when the last shot fires, because Interval first
	/// ticks after one full interval.
	/// </summary>
	public float ShootDuration => shootCount * shootInterval;
	public void Shoot(Managers.Target.TargetManager targetManager, IFactory<Vector2, Projectiles.Projectile> projectileFactory, GameObject owner, Managers.StatsManager statsManager)
	{
		QueueShoot(targetManager, projectileFactory, owner, statsManager);
	}
	private void QueueShoot(Managers.Target.TargetManager targetManager, IFactory<Vector2, Projectiles.Projectile> projectileFactory, GameObject owner, Managers.StatsManager statsManager)
	{
		var shot = 0;
		// TakeWhile ends the timer on the tick after shot reaches shootCount. Each call gets its
		// own counter, so overlapping calls run independently.
		UniRx.Observable.Interval(TimeSpan.FromSeconds(shootInterval)).TakeWhile(_ => shot < shootCount)
			.Subscribe(arrow =>
			{
				shootLogic.Shoot(targetManager, projectileFactory, owner, statsManager);
				shot++;
			}).AddTo(disposables);
    }
}
