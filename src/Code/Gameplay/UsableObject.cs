using System;
using Extensions;
using System.Linq;
using TypeReferences;
using UI.General;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

public class UsableObject : Usable
{
    [SerializeField]
    private TypeReference[] triggerTypes = new[] { new TypeReference(typeof(PlayerStateBehaviour)) };

    public Subject<PlayerStateBehaviour> OnTriggered = new Subject<PlayerStateBehaviour>();
    
    public Subject<PlayerStateBehaviour> OnTriggerExit =  new Subject<PlayerStateBehaviour>();

    public Subject<PlayerStateBehaviour> OnUse = new Subject<PlayerStateBehaviour>();

    protected ReactiveProperty<PlayerStateBehaviour> player = new ReactiveProperty<PlayerStateBehaviour>();
    
    private bool IsTriggeredBy(Collider2D collider)
    {
        return enabled && triggerTypes.Any(type => collider.TryGetComponent(type.Type, out _));
    }

    public GameObject GameObject => gameObject;
    public bool Enabled => enabled;
}
