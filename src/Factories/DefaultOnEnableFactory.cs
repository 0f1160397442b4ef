/*
 * Ties a child copy of the serialized prefab to this component's enabled state: each OnEnable
 * instantiates a new one through the container, and each OnDisable destroys the one made last.
 */
using Zenject;
using UnityEngine;

namespace Factories
{
    public class DefaultOnEnableFactory : MonoBehaviour, IFactory<GameObject>
    {
        [SerializeField] private GameObject prefab;
        
        private DiContainer container;
        public GameObject lastCreatedObject { get; private set; }

        [Inject]
        private void Init(DiContainer container)
        {
            this.container = container;
        }

        private void OnEnable()
        {
            lastCreatedObject =  Create();
        }

        private void OnDisable()
        {
            // Only lastCreatedObject is destroyed, so a clone made by a separate direct call to
            // Create stays alive.
            Destroy(lastCreatedObject);
        }

        public GameObject Create()
        {
            return container.InstantiatePrefab(prefab, transform);
        }
    }
}
