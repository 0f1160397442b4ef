/*
 * When a player acts on the bird, it spawns an artifact under itself and knocks it toward that
 * player. Acting later on that artifact copies its resource id into the injected HubBirdItem and
 * turns giving on.
 */
using System;
using UniRx;
using UnityEngine;
using Zenject;

namespace Hub
{
    public class HubBird : MonoBehaviour, IActionable
    {
        private ArtifactItem.Factory artifactFactory;

        private HubBirdItem hubBirdItem;

        [Inject]
        private void Init(ArtifactItem.Factory artifactFactory, HubBirdItem hubBirdItem)
        {
            this.artifactFactory = artifactFactory;
            this.hubBirdItem = hubBirdItem;
        }

        public void Act(GameObject actor)
        {
            actor.TryGetComponent(out PlayerStateBehaviour player);

            // Actors without PlayerStateBehaviour are ignored and nothing spawns.
            if(player == null)
            {
                return;
            }

            var item = CreateItem();

            ForceDropping(item, player.gameObject);
        }

        private GameObject CreateItem()
        {
            var item = artifactFactory.Create();

            // Keeps local values; ForceDropping then zeroes localPosition so the item starts at
            // the bird.
            item.transform.SetParent(transform, false);

            // AddTo(this) ties this subscription to the bird's lifetime, not the item's.
            item.OnActed.Subscribe(_ =>
            {
                hubBirdItem.ResourceId = item.Artifact.ResourceId;
                hubBirdItem.SetGiving(true);
            }).AddTo(this);
            
            return item.gameObject;
        }

        private void ForceDropping(GameObject item, GameObject player)
        {
            item.transform.localPosition = Vector3.zero;
            // Normalizing the bird-to-player direction gives an impulse of magnitude 2.5
            // regardless of distance.
            item.GetComponent<Rigidbody2D>().AddForce(
                (player.transform.position - transform.position).normalized * 2.5f,
                ForceMode2D.Impulse);
        }
    }
}
