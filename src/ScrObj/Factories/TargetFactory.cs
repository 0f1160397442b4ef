/*
 * Builds a new PlayerTargetFinder each time Create is called, using the serialized overlap radius
 * (3.2 by default) and layer mask.
 */
using Managers.Target;
using UnityEngine;
using Zenject;

namespace ScrObj.Factories
{
    [CreateAssetMenu(fileName = "NewTargetFactory", menuName = "Factory/Target", order = 0)]
    public class TargetFactory : ScriptableObject, IFactory<PlayerTargetFinder>
    {
        [SerializeField]
        private float overlapRadius = 3.2f;
        [SerializeField]
        private LayerMask layer;
        [Inject]
        PlayerInputManager playerInputManager;
        
        
        public PlayerTargetFinder Create()
        {
            // No finder is cached; every call returns a fresh one.
            return new PlayerTargetFinder(overlapRadius, layer);
        }
    }
}
