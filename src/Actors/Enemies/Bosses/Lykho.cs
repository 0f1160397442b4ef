/*
 * Sets up the Lykho boss's state machine. ConfigureStates builds each state from inspector values,
 * FMOD paths and animator ids, and sets the default, damage, retreat and idle states. It then
 * subscribes to health: each decrease plays a hit sound and flashes a color material for 300 ms,
 * and health at or below zero switches the music state and removes the boss from the injected
 * camera target group. The default state steers toward FlyPoint, and escapes head to a random
 * spawn point, since TargetHandle is overridden to do nothing.
 */
#region

using System;
using System.Collections.Generic;
using FMODUnity;
using Managers;
using Models;
using UniRx;
using UnityEngine;
using Zenject;

#endregion

namespace Actors.Enemies.Bosses
{
    public class Lykho : EnemyStateBehaviour
    {
        #region SerializeFields

        /// <summary>
        /// Read on each call by DamageFieldState's speed lambda, so inspector changes apply while
        /// it runs.
        /// </summary>
        [SerializeField] private float damageFieldWalkingSpeed = 2f;
        [SerializeField] private float durationComingState = 0.54f;

        //IdleState
        [SerializeField] private float audioStepIdleState;

        //FollowState
        [field: SerializeField] public UnityEngine.Rendering.SortingGroup SortingGroup { get; private set; }
        [SerializeField] private float audioStepFollowState = 0.5f;
        [SerializeField] private float accelerationFollowState = 8f;

        //RetreatState (start)
        [SerializeField] private float accelerationRetreatState = 8f;


        [SerializeField] private float stopDistancePrepareState = 3.5f;
        /// <summary>
        /// Copied into PrepareState when ConfigureStates runs, unlike the stop distance above,
        /// which is read through a lambda.
        /// </summary>
        [SerializeField] private float durationPrepareState = 0.3f;

        //HoldAttackState
        [SerializeField] private float durationAttackHoldState = 1f;

        //HandAttackState (first)
        [SerializeField] private float forceAttackState = 10f;
        [SerializeField] private float durationAttackState = 0.32f;

        //RetreatState (third)
        [SerializeField] private float audioStepEscapeState = 0.5f;

        //DamageState
        [SerializeField] private float durationDamageState = 0.3f;

        //RetreatState2 (second)
        [SerializeField] private float audioStepAfterDamageState = 0.5f;
        /// <summary>
        /// The speed stat is divided by this on each call: speed 6 with offset 2 gives 3.
        /// </summary>
        [SerializeField] private int speedOffsetAfterDamageState = 2;
        [SerializeField] private float durationAfterDamageState = 0.3f;

        #endregion

        #region States

        /// <summary>
        /// Null until ConfigureStates assigns them.
        /// </summary>
        public ComingStateAI ComingState { get; private set; }
        public IdleStateAI IdleState { get; private set; }
        public FollowStateAI FollowState { get; private set; }
        public FollowStateAI EscapeState { get; private set; }
        public PrepareStateAI PrepareState { get; private set; }

        public AdditionalStateAI CastSpheresState { get; private set; }

        public AdditionalStateAI CastRocketsState { get; private set; }

        public AdditionalStateAI CastState { get; private set; }

        public AdditionalStateAI PreRayState { get; private set; }

        public AdditionalStateAI RayState { get; private set; }
        public FollowStateAI DamageFieldState { get; private set; }
        public AttackStateAI AttackState { get; private set; }
        public DamageState DamageState { get; private set; }
        public RetreatStateAI AfterDamageState { get; private set; }
        public DeathStateAI DeathState { get; private set; }

        #endregion

        #region FightPhases

        /// <summary>
        /// Used both as state ids and as animator ids, and as entries of uniqueKeys.
        /// </summary>
        private const string CastSpheres = nameof(CastSpheres);
        private const string CastRockets = nameof(CastRockets);
        private const string Cast = nameof(Cast);
        private const string PreRay = nameof(PreRay);
        private const string Ray = nameof(Ray);
        private const string DamageField = nameof(DamageField);

        #endregion

        /// <summary>
        /// Half the maximum health: a maximum of 800 gives 400.
        /// </summary>
        public float HalfHealth => StatsManager.Health.MaxValue.Value / 2;

        /// <summary>
        /// The destination of FollowState, which is the default state. It is read each time, so
        /// setting it redirects the boss.
        /// </summary>
        public Transform FlyPoint { get; set; }

        protected override bool canWaterInteraction => false;

        /// <summary>
        /// Matches the ids of the cast, ray and damage-field states built below.
        /// </summary>
        protected override List<string> uniqueKeys { get; } = new List<string>
        {
            CastSpheres,
            CastRockets,
            Cast,
            PreRay,
            Ray,
            DamageField
        };

        public override string GetVoiceSoundPath()
        {
            return "Actors/Enemies/Likho/Damage";
        }

        /// <summary>
        /// Returns false for every state passed in.
        /// </summary>
        protected override bool IsChangeStateAllowed(State state)
        {
            return false;
        }

        protected override void Start()
        {
            base.Start();

            // Runs after base.Start, so any sprite set during base setup is cleared.
            SpriteRenderer.sprite = null;
        }

        public override void ConfigureStates()
        {
            ComingState = new ComingStateAI(this,
                new FmodAudioData("Actors/Enemies/Likho/Coming", transform), () => 0f,
                durationComingState, "Coming");


            IdleState = new IdleStateAI(this,
                null, audioStep: () => audioStepIdleState, id: "Idle");

            // Unlike FinalBoss, the walking state heads for FlyPoint, not for Target.
            FollowState = new FollowStateAI(this,
                new FmodAudioData("Actors/Enemies/Likho/MoveStep", transform),
                () => audioStepFollowState,
                () => accelerationFollowState,
                "Walking",
                () => FlyPoint);

            // Picks a new random spawn point each time the target lambda runs. Random.Range with
            // int arguments excludes the upper bound, so with 4 spawn points the index is 0 to 3.
            EscapeState = new FollowStateAI(this,
                new FmodAudioData("Actors/Enemies/Likho/MoveStep", transform),
                () => audioStepEscapeState,
                () => accelerationRetreatState,
                "Retreat",
                () => spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Length)],
                animatorId: "Walking"
            );


            // Has no sound and no explicit animator id.
            PrepareState = new PrepareStateAI(this,
                null,
                () => stopDistancePrepareState,
                durationPrepareState, "Prepare");

            CastState = new AdditionalStateAI(this,
                audioData: null,
                duration: durationAttackHoldState,
                id: Cast,
                animatorId: Cast);

            PreRayState = new AdditionalStateAI(this,
                audioData: null,
                duration: durationAttackHoldState,
                id: PreRay,
                animatorId: PreRay);
            // The only one of the three hold states that turns to face the target.
            RayState = new AdditionalStateAI(this,
                audioData: null,
                duration: durationAttackHoldState,
                id: Ray,
                animatorId: Ray,
                needFaceToTarget: true);

            // Chases Target.Value at the separate damageFieldWalkingSpeed, read on each call.
            DamageFieldState = new FollowStateAI(this,
                stepAudioDataShot: null,
                audioStep: () => audioStepFollowState,
                acceleration: () => accelerationFollowState,
                id: DamageField,
                target: () => Target.Value,
                speed: () => damageFieldWalkingSpeed);

            // The direction is the normalized vector from boss to target at the moment it is asked
            // for. The attack point offset is the literal 11.
            AttackState = new AttackStateAI(this,
                null,
                null,
                () => (Target.Value.transform.position - transform.position).normalized,
                forceAttackState,
                durationAttackState,
                "Attack",
                attackPointOffset: 11f);

            DamageState = new DamageState(this,
                new FmodAudioData("Actors/Enemies/Hitting", transform),
                new FmodAudioData("Actors/Enemies/Likho/Damage", transform),
                durationDamageState, $"{nameof(Enemy.Enemy.Damage)}");

            AfterDamageState = new RetreatStateAI(this,
                audioData: null,
                audioStep: () => audioStepAfterDamageState,
                speed: () => StatsManager.Speed.Value / speedOffsetAfterDamageState,
                duration: () => durationAfterDamageState,
                id: "Retreat2",
                isFaceToTarget: true,
                animatorId: "Retreat");

            DeathState = new DeathStateAI(this,
                new FmodAudioData("Actors/Enemies/Likho/Death", transform),
                $"{nameof(Enemy.Enemy.Death)}");

            // EscapeState, not AfterDamageState, is the default retreat.
            StateDefault = FollowState;
            DamageStateDefault = DamageState;
            RetreatStateDefault = EscapeState;
            IdleStateDefault = IdleState;

            // Pairwise lets through only health decreases, and each one becomes a single true once
            // CurrentState has emitted. The two chains below share it.
            var onDamageSubscription = StatsManager.Health.ObservableValue.Pairwise()
                .Where(health => health.Current < health.Previous)
                .WithLatestFrom(CurrentState, (_, state) => state)
                .SelectTo(true)
                .ShareReplay();

            onDamageSubscription
                .Subscribe(_ =>
                {
                    DamageState.PlayAudio();
                }).AddTo(this);

            // Tints at once and untints 300 ms after each hit. An earlier hit's removal is not
            // cancelled by a later hit.
            onDamageSubscription
                .Merge(
                    onDamageSubscription
                        .SelectTo(false)
                        .Delay(TimeSpan.FromMilliseconds(300))
                ).Subscribe(isInsertColor =>
                {
                    if (isInsertColor)
                    {
                        DamageStateDefault.InsertColorMaterial(SpriteRenderer);
                    }
                    else
                    {
                        DamageStateDefault.RemoveColorMaterial(SpriteRenderer);
                    }
                }).AddTo(this);


            // The first value is dropped. Each later value at or below zero, after 100 ms, ends
            // the battle music and takes the boss out of the camera group.
            StatsManager.Health.ObservableValue
                .Skip(1)
                .Where(health => health <= 0)
                .Delay(TimeSpan.FromMilliseconds(100))
                .Subscribe(_ =>
                {
                    AudioManagerFmod.ChangeMusicState("Battle_end");
                    targetGroup.RemoveMember(transform);
                }).AddTo(this);
        }

        /// <summary>
        /// Overridden to do nothing, so the base class's target handling does not run for this
        /// boss.
        /// </summary>
        protected override void TargetHandle()
        {
        }

        /// <summary>
        /// Filled by Zenject injection and used only when health reaches zero.
        /// </summary>
        [Inject] private Cinemachine.CinemachineTargetGroup targetGroup;
    }
}
