/*
 * Holds the tuning for a bow ultimate that fires a volley and then drops arrows onto targets.
 * Shoot records the player as the damage source and starts two coroutines from autoBowLogic on the
 * main-thread dispatcher: one spawns arrows from the pool, the other runs the falling phase near
 * targets. The ShootCount upgrade sizes both coroutines. GetDamageData later builds hit data from
 * the upgraded damage and this asset's crit settings, so Shoot must set the damager first.
 */
using System.Collections.Generic;
using Architecture;
using Communicate;
using Managers;
using Managers.Target;
using Projectiles;
using Projectiles.Arrows;
using ScrObj.PlayerEquipments.DamagingEquipments.RotationLogic;
using UniRx;
using UnityEngine;
using Zenject;

namespace ScrObj.PlayerEquipments.DamagingEquipments
{
    [CreateAssetMenu(fileName = "AutoBowUltimate", menuName = "Weapon ultimates/Bow Ultimate")]
    public class AutoBowUltimate: WeaponUltimate
    {
        [SerializeField] private AutoBowLogic autoBowLogic;
        [SerializeField] private float arrowSpeed;
        [SerializeField] private float targetOverlapRadius;
        [SerializeField] private Color radiusColor;
        [SerializeField] private float failDelay;
        [SerializeField] private float CritChance;
        [SerializeField] private float CritMultiplier;

        private const string ShootCountId = "ShootCount";
        private const string RadiusAndDamageId = "RadiusAndDamage";
        
        [HideInInspector] public bool InProgress;

        private ICommunicate damager;

        public override List<UltimateUpgradeData> UniqueDefaultDatas => new List<UltimateUpgradeData>()
        {
            new UltimateUpgradeData(ShootCountId),
            new UltimateUpgradeData(RadiusAndDamageId)
        };

        public float ArrowSpeed => arrowSpeed;
        /// <summary>
        /// The RadiusAndDamage upgrade drives both the splash radius here and the damage bonus in
        /// Damage, so a single upgrade raises both.
        /// </summary>
        public float ArrowSplashRadius => GetValue(RadiusAndDamageId);
        public float FailDelay => failDelay;
        public Color RadiusColor => radiusColor;

        public override float Damage => GetValue(DamageId) + GetMultipleValue(RadiusAndDamageId, 0);

        public void Shoot(AutoBowArrow.Pool projectilePool, SplashRadius.Pool splashPool, TargetManager targetManager, PlayerStateBehaviour player)
        {
            damager = player;
            // The cast truncates, so an upgrade value of 3.7 yields three shots, and both queues
            // use the same count.
            var shootingQueue = autoBowLogic.ShootQueue(projectilePool, player, this, (int)GetValue(ShootCountId));
            var fallingQueue = autoBowLogic.FallQueue(targetManager, player, (int)GetValue(ShootCountId), targetOverlapRadius);
            MainThreadDispatcher.StartCoroutine(shootingQueue);
            // The two coroutines run side by side, and neither one waits for the other to finish.
            MainThreadDispatcher.StartCoroutine(fallingQueue);
        }
        
        public DamageData GetDamageData(Color color, Vector2 position, bool inInterrupt,
            IDamagable target, Models.DamageSource damageSource, StateReactionType stateReactionType = StateReactionType.Default,
            Vector2 attackDirection = default)
        {
            return new DamageData(Damage, CritChance, CritMultiplier, color, position, inInterrupt, target, damager,
                stateReactionType, attackDirection, true, null, damageSource);
        }
    }
}
