/*
 * MonoBehaviour that instantiates its serialized prefab as its own child on Awake, going through
 * the container so the clone gets injected, and keeps the clone in lastCreatedObject.
 */
using Zenject;
using UnityEngine;

namespace Factories
{
    public class DefaultAwakeFactory : MonoBehaviour, IFactory<GameObject>
    {
        [SerializeField] private GameObject prefab;
        
        private DiContainer container;
        public GameObject lastCreatedObject { get; private set; }

        [Inject]
        private void Init(DiContainer container)
        {
            this.container = container;
        }

        /// <summary>
        /// Needs Init to have run first; otherwise container is still null when Create runs.
        /// </summary>
        private void Awake()
        {
            lastCreatedObject = Create();
        }

        public GameObject Create()
        {
            return container.InstantiatePrefab(prefab, transform);
        }
    }
}
