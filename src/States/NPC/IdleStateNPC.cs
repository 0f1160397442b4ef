/*
 * Idle state for NPCs that never reports itself finished. It keeps its idle clip playing at a
 * chosen speed and records the time it was entered.
 */
using System;
using Managers;
using Models;
using UnityEngine;

namespace States.NPC
{
    public class IdleStateNPC : State
    {
        public override string Id { get; }


        /// <summary>
        /// Always true, so leaving this state is decided outside it by whatever switches states.
        /// </summary>
        public override bool IsPerforming => true;
        public float StartedTime { get; private set; }

        private readonly FmodAudioData audioDataLoop;
        private readonly Func<float> audioStep;
        private readonly string animatorId;

        private float animationSpeedMultiplier;
        private Animator animator;
        private float audioLastTime;

        public IdleStateNPC(StateBehaviour context, string id, float animationSpeedMultiplier = 1,
            string animatorId = null) : base(id, context)
        {
            animator = context.Animator;
            this.animatorId = animatorId ?? id;
            this.animationSpeedMultiplier = animationSpeedMultiplier;
            Id = id;
        }

        public override void Tick()
        {
            // Replays the idle clip whenever no clip is current or a different one is, so no other
            // animation lingers while idling.
            var info = animator.GetCurrentAnimatorClipInfo(0);
            if (info == null || info.Length <= 0)
                animator.Play(animatorId);
            else if (info[0].clip.name != animatorId)
                animator.Play(animatorId);
        }

        public override void OnEnter()
        {
            StartedTime = Time.time;
            animator.Play(Animator.StringToHash(animatorId));
            animator.speed = animationSpeedMultiplier;
        }

        public override void OnExit()
        {
            // Restores normal speed so the multiplier does not carry into the next state's
            // animation.
            animator.speed = 1;
        }
    }
}
