// Stand-in for Unity's navigation API: a NavMeshAgent stores its destination and settings; its path is the straight line to
// the destination, which the frame loop's fixed step walks at the agent's speed (no NavMesh, no obstacles).
using System;

namespace UnityEngine.AI
{
    public partial class NavMeshAgent : Behaviour
    {
        private Vector3 target;

        public float speed { get; set; } = 3.5f;
        public float acceleration { get; set; } = 8f;
        public float stoppingDistance { get; set; }
        public bool isStopped { get; set; }
        public bool updateRotation { get; set; } = true;
        public bool updateUpAxis { get; set; } = true;
        public Vector3 velocity { get; set; }
        public bool isOnNavMesh => true;
        public bool pathPending => false;
        public bool hasPath { get; private set; }
        public float remainingDistance => hasPath ? Vector3.Distance(transform.position, target) : 0f;
        public NavMeshPath path => new NavMeshPath { corners = hasPath ? new[] { transform.position, target } : new Vector3[0] };

        public bool SetDestination(Vector3 target)
        {
            this.target = target;
            return hasPath = true;
        }

        public void ResetPath() => hasPath = false;

        /// <summary>
        /// The fixed step's walk: with a path and not stopped, straight toward the destination at the agent's speed until
        /// within its stopping distance; else a velocity that the game set moves the agent for this step only.
        /// </summary>
        internal void Move(float dt)
        {
            if (!enabled) return;
            bool walking = hasPath && !isStopped;
            if (walking)
            {
                var to = target - transform.position;
                velocity = to.magnitude > stoppingDistance ? to.normalized * Math.Min(speed, to.magnitude / dt) : Vector3.zero;
            }
            transform.position += velocity * dt;
            if (!walking) velocity = Vector3.zero;
        }
    }

    public sealed class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
    }
}
