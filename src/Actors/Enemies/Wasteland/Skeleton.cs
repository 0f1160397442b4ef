/*
 * Sets up the states of a wasteland enemy that has a dash state alongside its coming, idle,
 * follow, prepare, attack, retreat, damage and death states. ConfigureStates creates each state
 * with its FMOD event paths, durations and animator ids, then makes follow, damage, retreat and
 * idle the defaults. Lambdas are re-evaluated whenever a state reads them, so the random ranges
 * produce a fresh value each time. Plain arguments are copied once, at configuration.
 */
using System;
using System.Collections.Generic;
using Actors.Enemies;
using Communicate;
using Cysharp.Threading.Tasks;
using Effects;
using Models;
using NavMeshPlus.Components;
using TypeReferences;
using UniRx;
using UnityEngine;
using Zenject;

namespace Actors.Enemies.Wasteland
{
    public class Skeleton : EnemyStateBehaviour
    {
        [field: SerializeField] public float AttackDistance { get; private set; } = 2;
        [field:SerializeField] public float PrepareDistance { get; private set; } = 3;
        
        [SerializeField] private float durationComingState = 0.54f;
        
        [SerializeField] private float audioStepIdleState;
        [SerializeField] private float audioStepFollowState = 0.5f;
        [SerializeField] private float accelerationFollowState = 8;
        [SerializeField] private float durationPrepareState = 0.3f;
        [SerializeField] private float forceAttackState = 10;
        [SerializeField] private float durationAttackState = 0.32f;
        [SerializeField] private float audioStepRetreatState = 0.5f;
        /// <summary>
        /// Divides Speed in RetreatState; e.g. a speed of 6 with the default 2 gives 3.
        /// </summary>
        [SerializeField] private int speedOffsetRetreatState = 2;
        [SerializeField] private float durationDamageState = 0.3f;
        
        [SerializeField] private float audioStepAfterDamageState = 0.5f;
        [SerializeField] private int stopDistanceComingState;
        [SerializeField] private int speedOffsetAfterDamageState = 2;
        [SerializeField] private float durationAfterDamageState = 0.3f;

        /// <summary>
        /// Passed to DashState by value, together with the dash force and duration.
        /// </summary>
        [SerializeField] private int minDistanceDashState = 2;
        [SerializeField] private int forceDashState = 15;
        [SerializeField] private float durationDashState = 0.25f;

        /// <summary>
        /// Only the Retreat id is listed for the base class.
        /// </summary>
        protected override List<string> uniqueKeys { get; } = new List<string>()
        {
            "Retreat"
        };

        #region States
        public ComingStateAI ComingState { get; private set; }
        public IdleStateAI IdleState { get; private set; }
        public FollowStateAI FollowState { get; private set; }
        
        public PrepareStateAI PrepareState { get; private set; }
        
        public AttackStateAI AttackState { get; private set; }
        
        public RetreatStateAI RetreatState { get; private set; }
        
        public DamageState DamageState { get; private set; }
        public RetreatStateAI AfterDamageState { get; private set; }

        public DeathStateAI DeathState { get; private set; }
        public DashStateAI DashState { get; private set; }
        #endregion

        protected override bool canWaterInteraction => false;

        public override string GetVoiceSoundPath()
        {
            // Uses the same event path as the voice sound given to DamageState.
            return "Actors/Enemies/Skeleton/Damage";
        }

        public override void ConfigureStates()
        {
            ComingState = new ComingStateAI(this, 
                new FmodAudioData("Actors/Enemies/Skeleton/Coming", transform, null, 0f, true, true),
                () => stopDistanceComingState,
                durationComingState, "Coming");
            
            // Unlike Magician, idle uses a one-shot Idle event and no loop.
            IdleState = new IdleStateAI(this,
                new FmodAudioData("Actors/Enemies/Skeleton/Idle", transform, null, 0f, true, true), 
                () => audioStepIdleState, 
                "Idle");
            
            // The follow and retreat states share the generic Walking event rather than a
            // skeleton-specific one.
            FollowState = new FollowStateAI(this, 
                new FmodAudioData("Actors/Enemies/Walking", transform, null, 0f, true, true), 
                () => audioStepFollowState,
                () => accelerationFollowState,
                "Walking");

            // The prepare distance is a fresh random value between 1 and 1.3 each time the lambda
            // is read.
            PrepareState = new PrepareStateAI(this, 
                new FmodAudioData("Actors/Enemies/Skeleton/Prepare", transform, null, 0f, true, true),
                () => UnityEngine.Random.Range(1f, 1.3f),
                durationPrepareState, "Prepare");
            
            // Unlike Magician, the attack sound goes in the third argument and the second is null.
            // The direction points toward the target, so Target.Value must be set when it is
            // evaluated.
            AttackState = new AttackStateAI(this, 
                null, 
                new FmodAudioData("Actors/Enemies/Skeleton/Attack", transform, null, 0f, true, true), 
                () => (Target.Value.transform.position - transform.position).normalized, forceAttackState, durationAttackState,
                "Attack", null, 11f, ForceMode2D.Impulse, 0f, false, true);

            // The duration lambda returns a fresh random value between 0.5 and 1.5 on each call.
            RetreatState = new RetreatStateAI(this,
                new FmodAudioData("Actors/Enemies/Walking", transform, null, 0f, true, true), 
                () => audioStepRetreatState,
                () => StatsManager.Speed.Value / speedOffsetRetreatState, 
                () => UnityEngine.Random.Range(0.5f, 1.5f), 
                "Retreat");

            DamageState = new DamageState(this, 
                new FmodAudioData("Actors/Enemies/Hitting", transform, null, 0f, true, true), 
                new FmodAudioData("Actors/Enemies/Skeleton/Damage", transform, null, 0f, true, true), 
                durationDamageState, "Damage");
            
            // A separate state id, Retreat2, reusing the Retreat animator id, at Speed divided by
            // speedOffsetAfterDamageState.
            AfterDamageState = new RetreatStateAI(this, new FmodAudioData("Actors/Enemies/Walking", transform, null, 0f, true, true), 
                () => audioStepAfterDamageState,
                () => StatsManager.Speed.Value / speedOffsetAfterDamageState, 
                () => durationAfterDamageState, 
                "Retreat2", animatorId: "Retreat");

            DeathState = new DeathStateAI(this,
                new FmodAudioData("Actors/Enemies/Skeleton/Death", transform, null, 0f, true, true),
                "Death");
            
            // The direction points from the target to this enemy, so the dash vector leads away
            // from the target, opposite to the attack direction; no sound is attached.
            DashState = new DashStateAI(this, 
                null,
                () => (transform.position - Target.Value.position).normalized,
                minDistanceDashState,
                forceDashState,
                durationDashState, 
                "Dash");
            
            StateDefault = FollowState;
            DamageStateDefault = DamageState;
            RetreatStateDefault = RetreatState;
            IdleStateDefault = IdleState;
        }
    }
}
