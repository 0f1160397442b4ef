/*
 * Holds a character still for a knockback. Entry zeroes its Rigidbody2D velocity and, for enemies,
 * switches the NavMeshAgent off until the state exits.
 */
using UnityEngine;
using UnityEngine.AI;

namespace States.General
{
    public class KnockbackState : State
    {
        public override string Id { get; }

        private readonly Rigidbody2D rb;
        private readonly NavMeshAgent agent;

        /// <param name="context">If context is EnemyStateBehaviour then agent will also be disabled</param>
        public KnockbackState(StateBehaviour context, string id) : base(id, context)
        {
            rb = context.Rigidbody;
            // The as cast leaves agent null for any context that is not an EnemyStateBehaviour,
            // and both null checks below rely on that.
            agent = (context as EnemyStateBehaviour)?.Agent;
            Id = id;
        }

        public override void OnEnter()
        {
            rb.velocity = Vector2.zero;

            if (agent != null)
                agent.enabled = false;

            base.OnEnter();
        }

        public override void OnExit()
        {
            if (agent != null)
                agent.enabled = true;

            base.OnExit();
        }
    }
}
