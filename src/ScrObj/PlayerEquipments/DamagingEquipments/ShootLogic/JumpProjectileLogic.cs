/*
 * Shoot logic that spawns one JumpProjectile at the owner's position and passes it a zero
 * direction. The damage comes from the stats manager. A Warrior owner supplies the radius and stun
 * duration, while the stun force and lifetime come from this asset.
 */
using Projectiles;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace ScrObj.PlayerEquipments.DamagingEquipments.ShootLogic
{
    [CreateAssetMenu(fileName = "JumpProjectileLogic", menuName = "PlayerEquipments/Bow/ShootLogic/JumpProjectileLogic")]
    public class JumpProjectileLogic : ShootLogic
    {
        public float Radius => radius;
        public float StunDuration => stunDuration;
        [SerializeField] private float arrowLifeTime = 2;
        [SerializeField] private float radius = 3;
        [SerializeField] private float stunForce = 2;
        [SerializeField] private float stunDuration = 2f;

        public override IEnumerable<Projectiles.Projectile> Shoot(
            Managers.Target.TargetManager targetManager,
            IFactory<Vector2, Projectiles.Projectile> projectileFactory,
            GameObject owner, Managers.StatsManager statsManager)
        {
            var ownerStateBehaviour = owner.GetComponent<PlayerStateBehaviour>();
            var projectile = projectileFactory.Create(owner.transform.position).GetComponent<JumpProjectile>();
            projectile.DamageAdditive = statsManager.Damage.Value;
            // For any other owner, the projectile's radius and stun duration are not assigned
            // here. This asset's own radius and stunDuration fields are only exposed through
            // properties.
            if (ownerStateBehaviour is Warrior warrior)
            {
                projectile.Radius = warrior.Radius.Value;
                projectile.StunDuration = warrior.StunDuration.Value;
            }
            projectile.StunForce = stunForce;
            projectile.WithAudio = true;
            projectile.SetDirection(Vector3.zero, arrowLifeTime, owner);
            return new[]{projectile};
        }
    }
}
