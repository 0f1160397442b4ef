/*
 * Runs a bow ultimate in two coroutine phases. ShootQueue fires shootCount arrows from the player
 * toward a point 20 units above, one per shootInterval, each with a shot sound, then clears the
 * ultimate's InProgress flag. FallQueue waits the ultimate's FailDelay and drops arrows from 20
 * units above onto chosen ground points with splash on. ShootQueue stores the pool, player and
 * ultimate in fields that FallQueue and SpawnArrow read, so it must start first. Drop points
 * follow the current target, else the enemy nearest the player, else a ring around the player.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Managers;
using Managers.Target;
using Models;
using Projectiles;
using UnityEngine;
using Zenject;

namespace ScrObj.PlayerEquipments.DamagingEquipments.RotationLogic
{
    [CreateAssetMenu(fileName = "AutoBowLogic", menuName = "PlayerEquipments/Weapon/BowLogic/AutoBowLogic")]
    public class AutoBowLogic : ScriptableObject
    {
        [SerializeField]
        private float shootInterval;
        [SerializeField]
        private float emptyTargetRadius = 3f;

        [SerializeField]
        private float minSpread = 0.5f;
        [SerializeField]
        private float maxSpread = 1.3f;
        
        private AutoBowUltimate autoBowUltimate;
        private AutoBowArrow.Pool projectilePool;
        private PlayerStateBehaviour player;

        /// <summary>
        /// Vertical offset of 20 world units, used as the aim point above the player and as the
        /// spawn height above each drop point.
        /// </summary>
        private Vector3 topScreenPosition => Vector3.up * 20;

        public IEnumerator ShootQueue(AutoBowArrow.Pool projectilePool, PlayerStateBehaviour player, AutoBowUltimate autoBowUltimate, int shootCount)
        {
            this.autoBowUltimate = autoBowUltimate;
            this.projectilePool = projectilePool;
            this.player = player;
            for (var i = 0; i < shootCount; i++)
            {
                Vector3 playerPosition = player.transform.position;
                SpawnArrow(playerPosition, playerPosition + topScreenPosition);
                player.AudioManagerFmod.Play(new FmodAudioData("Actors/Players/Classes/Recruit/Shoot", player.transform));
                yield return new WaitForSeconds(shootInterval);
            }

            // Reached only after the final interval wait, so the flag stays set for shootCount ×
            // shootInterval seconds.
            autoBowUltimate.InProgress = false;
        }

        public IEnumerator FallQueue(TargetManager targetManager, PlayerStateBehaviour player, int shootCount, float radius)
        {
            yield return new WaitForSeconds(autoBowUltimate.FailDelay);

            // With no target set, the player's transform is used; GetTargetPositions detects this
            // case by comparing against the stored player's transform.
            Transform target = targetManager.Target.Value == null ? player.transform : targetManager.Target.Value;
            List<Vector2> targetPositions = GetTargetPositions(target, radius, shootCount);
            foreach (Vector2 targetPos in targetPositions)
            {
                SpawnArrow(targetPos + (Vector2)topScreenPosition, targetPos, true);
                yield return new WaitForSeconds(shootInterval);
            }
        }

        private List<Vector2> GetTargetPositions(Transform target, float radius, int minCount)
        {
            List<Vector2> targetPositions = new();
            if (target == player.transform)
            {
                // Enemies on the "Enemy" and "GhostEnemy" layers within emptyTargetRadius of the
                // player, sorted nearest first.
                var nearEnemyPos = Physics2D
                    .OverlapCircleAll(target.position, emptyTargetRadius, LayerMask.GetMask("Enemy" , "GhostEnemy"))
                    .Select(collider => (Vector2)collider.transform.position).OrderBy(x=> Vector3.Distance(target.position, x)).ToArray();
                if (nearEnemyPos.Any())
                {
                    targetPositions.AddRange(GetTargets(nearEnemyPos.First(), radius, minCount));
                }
                else
                {
                    // With no enemy near, minCount points are spread around the player on a circle
                    // of twice ArrowSplashRadius.
                    foreach (float angle in Angles(minCount))
                    {
                        var targetPos = GetPointOnCircle(target.position, autoBowUltimate.ArrowSplashRadius, angle);
                        targetPositions.Add(targetPos);
                    }
                }
            }
            else
            {
                targetPositions.AddRange(GetTargets(target.position, radius, minCount));
            }
            return targetPositions;
        }

        /// <summary>
        /// Builds a chain that starts at target. Each step moves to the nearest enemy not yet
        /// chosen that lies within radius of every point already picked, until minCount points or
        /// no candidate is left. Any shortfall is then padded with random points.
        /// </summary>
        private Vector2[] GetTargets(Vector2 target, float radius, int minCount)
        {
            var targets = new List<Vector2>();
            targets.Add(target);
            int amount = minCount - 1;
            for (var i = 0; i < amount; i++)
            {
                var oldTarget = targets.Last();
                var nearEnemy = Physics2D
                    .OverlapCircleAll(oldTarget, radius, LayerMask.GetMask("Enemy", "GhostEnemy"))
                    .Select(collider => (Vector2)collider.transform.position);
                int nearEnemyArrayLen = nearEnemy.Count();
                // A single overlap hit is treated as having no further candidate, so the chain
                // ends.
                if (nearEnemyArrayLen <= 1)
                {
                    break;
                }

                Vector2? newTarget = nearEnemy
                                        .Where(x => !targets.Contains(x))
                                        .Where(x => !targets.Any(y => Vector2.Distance(y, x) >= radius))
                                        .OrderBy(x => Vector2.Distance(oldTarget, x))
                                        .Select(x => (Vector2?)x)
                                        .FirstOrDefault();

                if (newTarget == null)
                {
                    break;
                }

                targets.Add(newTarget.Value);
            }
            
            if (targets.Count < minCount)
            {
                int remainsAmount = minCount - targets.Count;
                for (var i = 0; i < remainsAmount; i++)
                {
                    // Padding reads targets[i] from the start of the list. With minCount 5 and a
                    // chain of 2, it offsets targets[0], then targets[1], then targets[2], which
                    // is itself the first padded point. Each offset has a random direction and a
                    // length between minSpread and maxSpread.
                    Vector2 oldTarget = targets[i];
                    oldTarget += Random.insideUnitCircle.normalized * Random.Range(minSpread, maxSpread);
                    targets.Add(oldTarget);
                }
            }
            
            return targets.ToArray();
        }

        private Vector2 GetPointOnCircle(Vector2 target, float radius, float degrees)
        {
            var radians = ConvertToRadians(degrees); 
            // The radius is doubled and applied to both axes, so points lie on a circle of 2 ×
            // radius.
            var ellipseRadius = radius * 2f; 
            var x = target.x + ellipseRadius * Mathf.Cos(radians); 
            var y = target.y + ellipseRadius * Mathf.Sin(radians); 
            var point = new Vector2(x, y); 
            return point; 
        }
        
        private List<float> Angles(int count)
        {
            var angles = new List<float>();
            for (var i = 0; i < count; i++)
            {
                // Integer division sets the step. Count 3 gives 120, so the angles are 360, 240
                // and 120. Count 7 gives 51, ending at 54 and leaving a wider gap.
                int angle = 360 - i * (360 / count);
                angles.Add(angle);
            }

            return angles;
        }

        private float ConvertToRadians(float angle)
        {
            return (Mathf.PI / 180) * angle;
        }

        private void SpawnArrow(Vector2 spawnPoint, Vector2 targetPosition, bool needSplash = false)
        {
            // needSplash is false by default; only FallQueue passes true.
            projectilePool.Spawn(spawnPoint, targetPosition, autoBowUltimate, player, needSplash);
        }
    }
}
