/*
 * Moves an NPC across a NavMesh toward a target position that is re-read every tick. It steers
 * animation and facing from the path, plays a looping sound for the whole move, and adds throttled
 * step sounds. OnEnter unstops the agent and starts the loop. Tick updates the destination, speed,
 * acceleration and the reached flag. OnExit clears the path, stops the agent, resets the flags and
 * releases the loop.
 */
using System;
using FMOD.Studio;
using Managers;
using Models;
using UnityEngine;
using UnityEngine.AI;
using static MyNumber;
using static UnityEngine.Time;

namespace States.NPC
{
    public class MoveStateNPC : State
    {
        public override string Id { get; }

        public override bool IsPerforming => !IsTargetReached;

        private readonly FmodAudioData stepAudioDataShot;
        private readonly FmodAudioData audioDataLoop;
        private readonly Func<float> audioStep;
        private readonly string animatorId;
        private readonly Func<Vector3> movePosition;
        private readonly Func<float> speed;
        private readonly Func<float> acceleration;

        private Animator animator;
        private NavMeshAgent agent;
        private AudioManagerFmod audioManager;
        private EventInstance audioLoop;

        private float audioLastTime;
        private const float throttleAudioTime = 0.2f;
        public float StartTime;
        public bool HasPath;
        public bool IsTargetReached;

        public MoveStateNPC(StateBehaviour context, NavMeshAgent agent, FmodAudioData stepAudioDataShot,
            Func<float> audioStep, Func<float> acceleration, string id, Func<Vector3> movePosition,
            Func<float> speed = null,
            FmodAudioData audioDataLoop = null, string animatorId = null) : base(id, context)
        {
            animator = context.Animator;
            this.agent = agent;
            audioManager = context.AudioManagerFmod;
            this.audioStep = audioStep;
            this.stepAudioDataShot = stepAudioDataShot;
            this.audioDataLoop = audioDataLoop;
            this.movePosition = movePosition;
            // Without a speed function, the agent follows the owner's current Speed stat.
            this.speed = speed ?? (() => context.StatsManager.Speed.Value);
            this.acceleration = acceleration;
            this.animatorId = animatorId ?? id;
            Id = id;
        }

        public override void Tick()
        {
            // Off the NavMesh or while stopped, nothing below runs, so IsTargetReached keeps its
            // last value.
            if (!agent.isOnNavMesh) return;
            if (agent.isStopped) return;

            agent.SetDestination(movePosition());

            Debug.DrawLine(animator.transform.position, movePosition(), Color.green);

            var animatorTransform = animator.transform;
            var animatorPosition = animatorTransform.position;
            var side = (movePosition() - animatorPosition).normalized;
            // The path's second corner is the next waypoint; when GetValueOrNull yields no value,
            // GetValueOrDefault falls back to Vector3.zero.
            var direction = agent.path.corners.GetValueOrNull(1).GetValueOrDefault() - animatorPosition;
            var dot = Vector2.Dot(side, direction);
            // Convert.ToSingle turns the bool into 1 when the next waypoint lies within 90 degrees
            // of the straight line to the target, and into 0 when the path first heads away from
            // it.
            animator.SetFloat("isSameDirection", Convert.ToSingle(dot >= 0));
            animatorTransform.localScale = new Vector3
            {
                x = side.x.ToNearestOne(),
                y = 1,
                z = 1
            };

            IsTargetReached = !agent.pathPending && agent.remainingDistance <= agent.stoppingDistance;

            // HasPath latches true once the agent has a path with non-zero remaining distance, and
            // only OnExit clears it.
            if (!HasPath && agent.hasPath && Math.Abs(agent.remainingDistance) > Mathf.Epsilon)
                HasPath = true;

            if (!agent.speed.Equals(speed()))
                agent.speed = speed();

            if (!agent.acceleration.Equals(acceleration()))
                agent.acceleration = acceleration();

            // throttle audio
            if (time >= audioLastTime + audioStep())
            {
                audioManager.Play(stepAudioDataShot);
                audioLastTime = time;
            }
        }

        public override void OnEnter()
        {
            StartTime = Time.time;
            animator.Play(Animator.StringToHash(animatorId));

            if (agent.isOnNavMesh)
                agent.isStopped = false;

            audioLoop = audioManager.Play(audioDataLoop);
        }

        public override void OnExit()
        {
            if (agent.isOnNavMesh)
            {
                agent.ResetPath();
                agent.isStopped = true;
            }

            HasPath = false;
            IsTargetReached = false;

            audioLoop.stop(STOP_MODE.ALLOWFADEOUT);
            audioLoop.release();
        }
    }
}
