/*
 * Switches the Cinemachine target group between the boss's head and tail by removing one and
 * adding the other with the configured weight.
 */
using Cinemachine;
using UnityEngine;

namespace Enemies.Bosses.SwampBoss
{
    public class SwampBossTargetGroupManager : MonoBehaviour
    {
        [SerializeField] private int weight = 3;
        [SerializeField] private Transform tail;
        [SerializeField] private Transform head;
        [SerializeField] private CinemachineTargetGroup targetGroup;

        public void SetTail()
        {
            targetGroup.RemoveMember(head);
            // The last argument is the member radius, here 0.
            targetGroup.AddMember(tail, weight, 0);
        }

        public void SetHead()
        {
            targetGroup.RemoveMember(tail);
            targetGroup.AddMember(head, weight, 0);
        }
    }
}
