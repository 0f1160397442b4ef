/*
 * Drops a boss's loot in a fan when the boss dies. The configured numbers of artifacts, score
 * pickups and health pickups, plus one amber, are spawned here, shuffled, and each given an
 * impulse along its own angle. Init and Start find which bosses are in the scene and choose the
 * point the fan aims at. They then subscribe Drop to each found boss's death, delayed by
 * delayAfterBearDeath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Architecture;
using Buffs;
using Enemies.Bosses;
using Enemies.Bosses.SwampBoss;
using InsaneScatterbrain.Extensions;
using Managers;
using UniRx;
using UnityEngine;
using Zenject;
using Random = System.Random;

namespace Custom
{
    public class BossLoot : MonoBehaviour
    {
        [SerializeField] private Transform dropPosition;
        /// <summary>
        /// Total spread of the fan in degrees, centred on the direction to dropDirection.
        /// </summary>
        [SerializeField] private int throwAngle = 90;
        [SerializeField] private int artifactsCount = 2;
        [SerializeField] private int scoreCount = 2;
        [SerializeField] private int healthCount = 2;
        [SerializeField] private float force = 20;
        [SerializeField] private float delayAfterBearDeath = 0.3f;

        private List<GameObject> dropables = new List<GameObject>();
        private Transform dropDirection;

        private Bear bear;
        private SmawpBossTail tail;
        private Actors.Enemies.Bosses.Lykho lykho;
        private Actors.Enemies.Bosses.FinalBoss finalBoss;

        private ArtifactItem.Factory artifactFactory;
        private ScoreLoot.Pool scoreLootPool;
        private HealthLoot.Pool healthLootPool;
        private AmberObject.Factory amberFactory;
        private PlayersManager playersManager;

        [Inject]
        private void Init(ArtifactItem.Factory artifactFactory, ScoreLoot.Pool scoreLootPool,
            HealthLoot.Pool healthLootPool, AmberObject.Factory amberFactory, PlayersManager playersManager)
        {
            this.artifactFactory = artifactFactory;
            this.scoreLootPool = scoreLootPool;
            this.healthLootPool = healthLootPool;
            this.amberFactory = amberFactory;
            this.playersManager = playersManager;

            bear = FindObjectOfType<Bear>();
            tail = FindObjectOfType<SmawpBossTail>();
            lykho = FindObjectOfType<Actors.Enemies.Bosses.Lykho>();
            finalBoss = FindObjectOfType<Actors.Enemies.Bosses.FinalBoss>();

            if (bear != null)
            {
                // For the bear, the fan points toward the battle start trigger rather than
                // dropPosition.
                dropDirection = FindObjectOfType<Actors.Enemies.Bosses.StartBattleTrigger>().transform;
                // Drop runs after the delay for each DeathStateAI value the state stream emits.
                // AddTo ties the subscription to this object's lifetime.
                bear.CurrentState.Where(x => x is DeathStateAI).Delay(TimeSpan.FromSeconds(delayAfterBearDeath))
                    .Subscribe(_ => { Drop(); }).AddTo(this);
            }

            if (tail != null)
            {
                dropDirection = dropPosition;
                tail.OnDie.Delay(TimeSpan.FromSeconds(delayAfterBearDeath))
                    .Subscribe(_ => Drop())
                    .AddTo(this);
            }
        }

        private void Start()
        {
            if (lykho != null)
            {
                dropDirection = FindObjectOfType<Actors.Enemies.Bosses.StartBattleTrigger>().transform;
                lykho.CurrentState.Where(x => x != null).Where(x => x is DeathStateAI)
                    .Delay(TimeSpan.FromSeconds(delayAfterBearDeath))
                    .Subscribe(_ => { Drop(); }).AddTo(this);
            }

            if (finalBoss != null)
            {
                dropDirection = dropPosition;
                finalBoss.CurrentState
                    .Where(x => x != null && playersManager.Player.ArtifactManager.Improvements.Any(a => a.Buffs.First().GetType() == typeof(LatexGloves)))
                    .Where(x => x is DeathStateAI)
                    .Delay(TimeSpan.FromSeconds(delayAfterBearDeath))
                    .Subscribe(_ => { Drop(); }).AddTo(this);
            }
        }

        public void Drop()
        {
            for (int i = 0; i < artifactsCount; i++)
            {
                var particle = artifactFactory.Create();
                particle.transform.parent = transform;
                particle.transform.position = transform.position;
                dropables.Add(particle.gameObject);
            }

            for (int i = 0; i < scoreCount; i++)
            {
                dropables.Add(scoreLootPool.Spawn(transform).gameObject);
            }

            for (int i = 0; i < healthCount; i++)
            {
                dropables.Add(healthLootPool.Spawn(transform).gameObject);
            }

            var amber = amberFactory.Create();
            amber.transform.position = transform.position;
            dropables.Add(amber.gameObject);


            dropables.Shuffle(new Random());

            // Angular step between neighbours. The default counts give 2 + 2 + 2 + 1 = 7 items, so
            // 90 / 6 gives 15 degrees.
            var offset = (float)throwAngle / (dropables.Count - 1);

            var dirToTarget = (dropDirection.position - transform.position).normalized;
            var forwardAngle = Mathf.Atan2(dirToTarget.y, dirToTarget.x) * Mathf.Rad2Deg;

            // throwAngle / 2 is integer division, so an odd angle such as 91 gives a half-spread
            // of 45.
            var startAngle = forwardAngle - throwAngle / 2;
            var endAngle = forwardAngle + throwAngle / 2;
            var lootPosition = 0;
            // The loop stops on the item count, not on endAngle. Seven default items get
            // forward-45, forward-30, and so on up to forward+45.
            for (float currentAngle = startAngle; lootPosition < dropables.Count; currentAngle += offset)
            {
                float angle = (currentAngle + 90f) * Mathf.Deg2Rad;

                // Shifting by 90 degrees and taking (sin, -cos) equals (cos, sin) of currentAngle,
                // so each item flies along its fan angle. An angle of 0 throws toward +x.
                Vector3 direction = new Vector3(Mathf.Sin(angle), -Mathf.Cos(angle));
                var rb = dropables[lootPosition].GetComponent<Rigidbody2D>();
                // Zeroing the velocity first makes the throw depend only on force, whatever motion
                // the item already had.
                rb.velocity = Vector2.zero;
                rb.AddForce(direction.normalized * force, ForceMode2D.Impulse);
                lootPosition++;
            }
        }
    }
}
