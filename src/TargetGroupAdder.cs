/*
 * Finds the scene's CinemachineTargetGroup and adds the target with weight 2 and radius 0 while a
 * player is inside this object's 2D trigger, removing it again when that player leaves.
 */
using UniRx;
using UniRx.Triggers;
using Cinemachine;
using UnityEngine;

public class TargetGroupAdder : MonoBehaviour
{
    [SerializeField] private Transform target;

    private CinemachineTargetGroup targetGroup;
    
    private void Awake()
    {
        targetGroup = FindObjectOfType<CinemachineTargetGroup>();
        
        // Colliders without a PlayerStateBehaviour component are ignored on both enter and exit.
        this.OnTriggerEnter2DAsObservable().Select(collider => collider.GetComponent<PlayerStateBehaviour>())
            .Where(player => player != null)
            .Subscribe(_ => targetGroup.AddMember(target, 2f, 0f)).AddTo(this);
        this.OnTriggerExit2DAsObservable().Select(collider => collider.GetComponent<PlayerStateBehaviour>())
            .Where(player => player != null)
            .Subscribe(x => targetGroup.RemoveMember(target)).AddTo(this);
    }

}
