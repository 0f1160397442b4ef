/*
 * Zenject factory that instantiates any prefab it is given through the container, so the prefab's
 * components get injected, at a world position under a parent.
 */
using Zenject;
using UnityEngine;
using UnityEngine.AI;

namespace Factories
{
    public class GameObjectFactory : IFactory<GameObject, Transform, Vector3, GameObject>
    {
        private DiContainer container; 
        
        [Inject]
        private void Init(DiContainer container)
        {
            this.container = container;
        }

        public GameObject Create(GameObject prefab, Transform parent, Vector3 position)
        {
            // Rotation is always identity, so the prefab's own rotation is not kept.
            GameObject newObject = container.InstantiatePrefab(prefab, position, Quaternion.identity, parent);

            return newObject;
        }
    }
}
