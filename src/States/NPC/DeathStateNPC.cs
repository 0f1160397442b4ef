/*
 * Death state for NPCs. On entry it disables collision and navigation, starts the death clip and
 * plays the death sound. Each tick it remembers the sprite shown while that clip is current. Once
 * the clip is no longer current, it freezes the NPC on that remembered sprite.
 */
using Managers;
using Models;
using UnityEngine;
using UnityEngine.AI;

namespace States.NPC
{
    public class DeathStateNPC : State
    {
        public override string Id { get; }

        private readonly Animator animator;
        private readonly Collider2D collider;
        private readonly NavMeshAgent agent;
        private readonly SpriteRenderer renderer;
        private readonly AudioManagerFmod audioManager;
        private readonly FmodAudioData audioData;
        private readonly string animatorId;
        private Color tempColor;
        private float startTime;
        private Sprite deathSprite;

        public DeathStateNPC(StateBehaviour context, NavMeshAgent agent, FmodAudioData audioData = null, string id = "Death",
            string animatorId = null) : base(id, context)
        {
            this.agent = agent;
            this.audioData = audioData;
            // The clip name defaults to the state id, which is "Death" unless another id is given.
            this.animatorId = animatorId ?? id;
            Id = id;
            animator = context.Animator;
            collider = context.Collider;
            audioManager = context.AudioManagerFmod;
            renderer = context.SpriteRenderer;
        }

        public override void Tick()
        {
            var info = animator.GetCurrentAnimatorClipInfo(0);
            if (info != null && info.Length > 0 && info[0].clip.name == animatorId)
            {
                deathSprite = renderer.sprite;
                return;
            }

            // After the death clip stops being current, for example once the animator transitions
            // out of it, the animator is turned off. The last captured sprite is then forced back,
            // so the body stays on its final frame.
            if (deathSprite != null)
            {
                animator.enabled = false;
                renderer.sprite = deathSprite;
            }
        }

        public override void OnEnter()
        {
            collider.enabled = false;
            agent.enabled = false;
            animator.Play(Animator.StringToHash(animatorId));
            audioManager.Play(audioData);
        }
    }
}
