// Stand-in for Unity's navigation API (plain): a NavMeshAgent stores its destination and settings; its path is the
// straight line to the destination and nothing moves the agent.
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
    }

    public sealed class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
    }
}
