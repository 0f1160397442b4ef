/*
 * Sets up the final boss's state machine and the reactions that run beside it. ConfigureStates
 * builds each state object from inspector values, FMOD event paths and animator ids, then picks
 * the default, damage, retreat and idle states. It also subscribes reactive chains: health drops
 * play a hit sound and a 300 ms color flash, health at or below zero switches the music state, the
 * fall state leads to the talk state, and each state change resets the Rigidbody constraints.
 * DealDamage wraps the base damage handling to report a kill made while a certain buff is held.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using Managers;
using Models;
using UniRx;
using UnityEngine;
using Zenject;

#endregion

namespace Actors.Enemies.Bosses
{
    public class FinalBoss : EnemyStateBehaviour
    {
        #region SerializeFields

        [SerializeField] private float damageFieldWalkingSpeed = 2f;
        /// <summary>
        /// Values handed to states as lambdas (audio steps, accelerations, speeds, stop distances)
        /// are read each time a state asks for them. Values passed directly, like this one and the
        /// other durations and forces, are copied when ConfigureStates runs, so later edits to them
        /// do not reach the states already built.
        /// </summary>
        [SerializeField] private float durationFieldState = 3f;
        [SerializeField] private float durationComingState = 0.54f;

        //IdleState
        [SerializeField] private float audioStepIdleState;

        //FlyState
        [SerializeField] private float audioStepFlyState = 0.5f;
        [SerializeField] private float accelerationFlyState = 8f;

        //FollowState
        [SerializeField] private Transform centerContainer;
        [SerializeField] private Transform pointsContainer;
        [SerializeField] private float audioStepFollowState = 0.5f;
        [SerializeField] private float accelerationFollowState = 8f;

        //RetreatState (start)
        [SerializeField] private float speedRetreatState = 8f;
        [SerializeField] private float durationRetreatState = 2f;

        [Header("PrepareState")] //PrepareState
        [SerializeField]
        private float stopDistancePrepareState = 3.5f;

        /// <summary>
        /// Each prepare state reads its own stop distance. PrepareOutState also reads
        /// stopDistancePrepareState2, so changing this value moves both PrepareState2 and
        /// PrepareOutState.
        /// </summary>
        [SerializeField] private float stopDistancePrepareState2 = 3.5f;
        [SerializeField] private float stopDistancePrepareState3 = 3.5f;
        [SerializeField] private float durationPrepareState = 0.3f;
        [SerializeField] private float durationPrepareState2 = 0.3f;
        [SerializeField] private float durationPrepareState3 = 0.3f;
        /// <summary>
        /// The only per-state value that PrepareOutState does not share with PrepareState2.
        /// </summary>
        [SerializeField] private float durationPrepareOutState = 0.3f;

        //HoldAttackState
        [SerializeField] private float durationAttackHoldState = 1f;

        //HandAttackState (first)
        [Header("AttackState")] [SerializeField]
        private float forceAttackState = 10f;

        [SerializeField] private float forceAttackState2 = 10f;
        [SerializeField] private float forceAttackState3 = 10f;
        /// <summary>
        /// attackPointOffset is passed to both AttackState and AttackState2, while
        /// attackPointOffset3 goes only to AttackState3.
        /// </summary>
        [SerializeField] private float attackPointOffset = 9f;
        [SerializeField] private float attackPointOffset3 = 11f;
        [SerializeField] private float durationAttackState = 0.32f;
        [SerializeField] private float durationAttackState2 = 0.32f;
        [SerializeField] private float durationAttackState3 = 0.32f;

        //RetreatState (third)
        [SerializeField] private float audioStepRetreatState = 0.5f;

        //DamageState
        [SerializeField] private float durationDamageState = 0.3f;

        //RetreatState2 (second)
        [SerializeField] private float audioStepAfterDamageState = 0.5f;
        /// <summary>
        /// Divides the speed stat for AfterDamageState, read on each call: speed 6 with offset 2
        /// gives a retreat speed of 3.
        /// </summary>
        [SerializeField] private int speedOffsetAfterDamageState = 2;
        [SerializeField] private float durationAfterDamageState = 0.3f;

        //TeleportState
        [SerializeField] private float durationOfAppearing = 1f;
        [SerializeField] private float teleportRadiusDistance = 1f;

        /// <summary>
        /// Serves twice: as FallState's duration and as the delay before the switch to TalkState.
        /// Both are fixed when ConfigureStates runs.
        /// </summary>
        [Header("Fall")] [SerializeField] private float durationStandToKneeState = 0.3f;

        #endregion

        #region States

        /// <summary>
        /// Assigned only in ConfigureStates and null before it runs. Several share a type and
        /// differ only by constructor arguments, such as FlyState and FollowState.
        /// </summary>
        public ComingStateAI ComingState { get; private set; }
        public IdleStateAI IdleState { get; private set; }
        public FollowStateAI FlyState { get; private set; }
        public FollowStateAI FollowState { get; private set; }
        public RetreatStateAI RetreatState { get; private set; }
        public PrepareStateAI PrepareState { get; private set; }
        public AdditionalStateAI CastState { get; private set; }
        public AdditionalStateAI DamageFieldState { get; private set; }
        public AttackStateAI AttackState { get; private set; }
        public DamageState DamageState { get; private set; }
        public RetreatStateAI AfterDamageState { get; private set; }
        public DeathStateAI DeathState { get; private set; }
        public PrepareStateAI PrepareOutState { get; private set; }
        public AdditionalStateAI TeleportState { get; private set; }
        public PrepareStateAI PrepareState2 { get; private set; }
        public PrepareStateAI PrepareState3 { get; private set; }
        public AttackStateAI AttackState2 { get; private set; }
        public AttackStateAI AttackState3 { get; private set; }
        public AdditionalStateAI FallState { get; private set; }
        public AdditionalStateAI TalkState { get; private set; }

        #endregion

        #region FightPhases

        /// <summary>
        /// Each constant serves as a state id, often also as an animator id, and as an entry of
        /// uniqueKeys.
        /// </summary>
        private const string Cast = nameof(Cast);
        private const string DamageField = nameof(DamageField);
        private const string Teleport = nameof(Teleport);
        private const string Fly = nameof(Fly);
        private const string Retreat = nameof(Retreat);
        /// <summary>
        /// Unlike the nameof constants, this one contains a space, and PrepareOutState uses it as
        /// both its id and its animator id.
        /// </summary>
        private const string PrepareOut = "Prepare Out";
        private const string Fall = nameof(Fall);
        private const string Talk = nameof(Talk);

        #endregion

        /// <summary>
        /// Half of the maximum health: a maximum of 800 gives 400.
        /// </summary>
        public float HalfHealth => StatsManager.Health.MaxValue.Value / 2;

        /// <summary>
        /// Set from outside. FlyState's target lambda reads it every time, so reassigning it
        /// redirects a flight already in progress.
        /// </summary>
        public Transform FlyPoint { get; set; }

        public Transform CenterContainer => centerContainer;
        public Transform PointsContainer => pointsContainer;

        protected override bool canWaterInteraction => false;

        /// <summary>
        /// The strings match the ids given to states in ConfigureStates, for example "Prepare2" for
        /// PrepareState2 and the Retreat constant for RetreatState.
        /// </summary>
        protected override List<string> uniqueKeys { get; } = new List<string>
        {
            Retreat,
            Cast,
            DamageField,
            Teleport,
            Fly,
            PrepareOut,
            "Prepare2",
            "Prepare3",
            "Attack2",
            "Attack3",
            Fall,
            Talk
        };

        public override string GetVoiceSoundPath()
        {
            return "Actors/Enemies/FinalBoss/Damage";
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

        /// <summary>
        /// Switches to DeathState directly, without checking health.
        /// </summary>
        public void SetDeath()
        {
            StateMachine.SetState(DeathState);
        }

        public override void ConfigureStates()
        {
            ComingState = new ComingStateAI(this,
                new FmodAudioData("Actors/Enemies/FinalBoss/TeleportOut", transform), () => 0f,
                durationComingState, "Coming");

            IdleState = new IdleStateAI(this,
                null, audioStep: () => audioStepIdleState, id: "Idle");

            // Moves toward FlyPoint with no step sound. This is StateDefault, set below.
            FlyState = new FollowStateAI(this,
                stepAudioDataShot: null,
                audioStep: () => audioStepFlyState,
                acceleration: () => accelerationFlyState,
                id: Fly,
                target: () => FlyPoint);

            // Chases the current Target.Value and plays walking steps at the audioStepFollowState
            // interval.
            FollowState = new FollowStateAI(this,
                new FmodAudioData("Actors/Enemies/Walking", transform),
                () => audioStepFollowState,
                () => accelerationFollowState,
                "Walking",
                () => Target.Value
            );

            // Faces the target while backing off, with speed and duration read on each call.
            RetreatState = new RetreatStateAI(this,
                audioData: null,
                audioStep: () => audioStepRetreatState,
                speed: () => speedRetreatState,
                duration: () => durationRetreatState,
                id: Retreat,
                isFaceToTarget: true,
                animatorId: "Walking");

            PrepareState = new PrepareStateAI(this,
                new FmodAudioData("Actors/Enemies/FinalBoss/Prepare", transform),
                () => stopDistancePrepareState,
                durationPrepareState, "Prepare", animatorId: "Prepare");

            CastState = new AdditionalStateAI(this,
                duration: durationAttackHoldState,
                id: Cast,
                animatorId: Cast,
                needFaceToTarget: true,
                audioData: new FmodAudioData("Actors/Enemies/FinalBoss/Cast", transform));

            // Shares the Cast animator id with CastState, so both play the same animation. It
            // differs by id, by duration and by having no audio.
            DamageFieldState = new AdditionalStateAI(this,
                audioData: null,
                duration: durationFieldState,
                id: DamageField,
                animatorId: Cast,
                needFaceToTarget: true);

            // The direction is the normalized vector from boss to target, computed when the state
            // asks for it. For a boss at (0,0) and a target at (3,4) it gives (0.6,0.8).
            // Target.Value must be set by then.
            AttackState = new AttackStateAI(this,
                new FmodAudioData("Actors/Enemies/FinalBoss/Attack", transform),
                null,
                () => (Target.Value.transform.position - transform.position).normalized,
                forceAttackState,
                durationAttackState,
                "Attack", "Attack",
                attackPointOffset);

            // The id comes from nameof, so it is the literal "Damage".
            DamageState = new DamageState(this,
                new FmodAudioData("Actors/Enemies/Hitting", transform),
                new FmodAudioData("Actors/Enemies/FinalBoss/VoiceHit", transform),
                durationDamageState, $"{nameof(Enemy.Enemy.Damage)}");

            // Uses the id "Retreat2" but the Retreat animator id, and its speed is the divided
            // speed stat.
            AfterDamageState = new RetreatStateAI(this,
                audioData: null,
                audioStep: () => audioStepAfterDamageState,
                speed: () => StatsManager.Speed.Value / speedOffsetAfterDamageState,
                duration: () => durationAfterDamageState,
                id: "Retreat2",
                isFaceToTarget: true,
                animatorId: Retreat);

            DeathState = new DeathStateAI(this,
                new FmodAudioData("Actors/Enemies/FinalBoss/Death", transform),
                $"{nameof(Enemy.Enemy.Death)}");

            TeleportState = new AdditionalStateAI(this,
                duration: durationOfAppearing,
                id: Teleport,
                animatorId: Teleport,
                needFaceToTarget: false,
                audioData: new FmodAudioData("Actors/Enemies/FinalBoss/TeleportIn", transform)
            );

            PrepareState2 = new PrepareStateAI(this,
                new FmodAudioData("Actors/Enemies/FinalBoss/Prepare2", transform),
                () => stopDistancePrepareState2,
                durationPrepareState2, "Prepare2", animatorId: "Prepare2");

            AttackState2 = new AttackStateAI(this,
                new FmodAudioData("Actors/Enemies/FinalBoss/Attack2", transform),
                null,
                () => (Target.Value.transform.position - transform.position).normalized,
                forceAttackState2,
                durationAttackState2,
                "Attack2", "Attack2",
                attackPointOffset);

            PrepareState3 = new PrepareStateAI(this,
                null,
                () => stopDistancePrepareState3,
                durationPrepareState3, "Prepare3", animatorId: "Prepare3");

            // Unlike the first two attacks, this one passes null as the first audio argument and
            // the pierce sound as the second.
            AttackState3 = new AttackStateAI(this,
                null,
                new FmodAudioData("Actors/Enemies/FinalBoss/PierceAttack", transform),
                () => (Target.Value.transform.position - transform.position).normalized,
                forceAttackState3,
                durationAttackState3,
                "Attack3", "Attack3",
                attackPointOffset3);

            // Reuses PrepareState2's sound and stop distance, with its own duration and ids.
            PrepareOutState = new PrepareStateAI(this,
                new FmodAudioData("Actors/Enemies/FinalBoss/Prepare2", transform),
                () => stopDistancePrepareState2,
                durationPrepareOutState, PrepareOut, PrepareOut);

            FallState = new AdditionalStateAI(this,
                duration: durationStandToKneeState,
                id: Fall,
                animatorId: Fall,
                needFaceToTarget: false,
                audioData: new FmodAudioData("Actors/Enemies/FinalBoss/StandToKnee", transform)
            );

            TalkState = new AdditionalStateAI(this,
                audioData: null,
                duration: 9999,
                id: Talk,
                animatorId: Talk);

            // FlyState is the default state, and RetreatState is the default retreat rather than
            // AfterDamageState.
            StateDefault = FlyState;
            DamageStateDefault = DamageState;
            RetreatStateDefault = RetreatState;
            IdleStateDefault = IdleState;

            // Pairwise emits (previous, current) pairs starting with the second health value, and
            // only decreases pass. WithLatestFrom holds hits back until CurrentState has emitted
            // once. The result is a single true per hit, shared by the two chains below.
            var onDamageSubscription = StatsManager.Health.ObservableValue.Pairwise()
                .Where(health => health.Current < health.Previous)
                .WithLatestFrom(CurrentState, (_, state) => state)
                .SelectTo(true)
                .ShareReplay();

            onDamageSubscription
                .Subscribe(_ =>
                {
                    // One hit sound per health decrease, whatever state the boss is in.
                    DamageState.PlayAudio();
                }).AddTo(this);

            // Each hit emits true at once and false 300 ms later. Removals are not cancelled by
            // later hits: hits at 0 ms and 200 ms tint at 0 and 200 and untint at 300 and 500.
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


            // The first emitted value is dropped. After that, each value at or below zero switches
            // the music state 100 ms later.
            StatsManager.Health.ObservableValue
                .Skip(1)
                .Where(health => health <= 0)
                .Delay(TimeSpan.FromMilliseconds(100))
                .Subscribe(_ => { AudioManagerFmod.ChangeMusicState("Battle_end"); }).AddTo(this);

            // Entering FallState schedules the switch to TalkState after durationStandToKneeState
            // seconds. The delay is computed once, here.
            CurrentState.Where(x => x == FallState)
                .Delay(TimeSpan.FromSeconds(durationStandToKneeState))
                .Subscribe(_ => StateMachine.SetState(TalkState)).AddTo(this);

            CurrentState.Where(x => x == TalkState)
                .Subscribe(_ => OnTalkStateEnter.OnNext(Unit.Default)).AddTo(this);

            // The check uses the exact type, so only AttackStateAI instances (all three attack
            // states) can move, with rotation frozen. Every other state freezes position and
            // rotation.
            CurrentState.Where(_ => Rigidbody != null && CurrentState.Value != null).Subscribe(_ =>
            {
                Rigidbody.constraints = CurrentState.Value.GetType() == typeof(AttackStateAI)
                    ? RigidbodyConstraints2D.FreezeRotation
                    : RigidbodyConstraints2D.FreezeAll;
            }).AddTo(this);
        }

        /// <summary>
        /// Lets the base apply the damage first, then adds a kill report. The response is returned
        /// unchanged on every path.
        /// </summary>
        public override DamageResponseData DealDamage(DamageData damageData)
        {
            var responseData = base.DealDamage(damageData);

            var playerStateBehaviour = damageData.Owner as PlayerStateBehaviour;
            if (playerStateBehaviour == null)
            {
                return responseData;
            }

            // Takes the melee weapon's key when a WeaponView exists, otherwise the bow's.
            var weaponNameKey = playerStateBehaviour.WeaponView != null
                ? playerStateBehaviour.WeaponView.Weapon.NameKey
                : playerStateBehaviour.BowView.Bow.NameKey;

            if (responseData.IsKilled)
            {
                // Reports only when the hit killed the boss and one of the player's improvements
                // carries a LatexGloves buff.
                if (playerStateBehaviour.ArtifactManager.Improvements.Any(x =>
                    x.Buffs.Any(y => y is LatexGloves)))
                {
                    TelraRix.EventManager.SendPlayerKillFinalBossSecondTime(weaponNameKey,
                        playerStateBehaviour.GetType().ToString(),
                        damageData);
                }
            }

            return responseData;
        }

        /// <summary>
        /// Emits once on each entry into TalkState. Outside code subscribes to it.
        /// </summary>
        public Subject<Unit> OnTalkStateEnter = new Subject<Unit>();
    }
}
