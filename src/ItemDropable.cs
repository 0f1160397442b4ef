/*
 * Rolls item drops when the attached destructible object is destroyed. Each roll happens 0.3
 * seconds after the destroy event, with separate rolls for an artifact and for score loot. Each
 * drop is parented to this object and knocked away from the given player position.
 */
using Actors.Other;
using UniRx;
using UnityEngine;
using Zenject;

[RequireComponent(typeof(DestructableObject))]
public class ItemDropable: MonoBehaviour
{
    [SerializeField] private int scoreLootDropChances = 20;
    [SerializeField] private int artifactDropChances = 5;

    private ArtifactItem.Factory artifactFactory;

    private ScoreLoot.Pool scoreLootPool;
    
    [Inject]
    private void Init(ArtifactItem.Factory artifactFactory, ScoreLoot.Pool scoreLootPool)
    {
        this.artifactFactory = artifactFactory;
        this.scoreLootPool = scoreLootPool;
        
        GetComponent<DestructableObject>().OnDestroy
            .Delay(System.TimeSpan.FromSeconds(0.3f))
            .Subscribe(DropItem).AddTo(this);
    }

    private void DropItem(Vector2 playerPosition)
    {
        // Random.Range(1, 101) gives an integer from 1 to 100, so a value of 5 drops an artifact
        // about 5 times in 100. The two rolls are independent, so both items can drop.
        if (Random.Range(1, 101) <= artifactDropChances)
        {
            CreateItem(playerPosition);
        }

        if (Random.Range(1, 101) <= scoreLootDropChances)
        {
            CreateScoreLoot(playerPosition);
        }
    }

    private void CreateScoreLoot(Vector2 playerPosition)
    {
        var loot = scoreLootPool.Spawn(transform);
        ForceDropping(loot.gameObject, playerPosition);
    }

    private void CreateItem(Vector2 playerPosition)
    {
        ArtifactItem item = artifactFactory.Create();
        item.transform.SetParent(transform, false);
        ForceDropping(item.gameObject, playerPosition);
    }

    private void ForceDropping(GameObject item, Vector2 player)
    {
        // Applies an impulse of strength 2.5 along the direction from the player to this object.
        // If both positions match, normalized yields zero and no force is applied.
        item.GetComponent<Rigidbody2D>().AddForce((Vector2)(transform.position - (Vector3)player).normalized * 2.5f, ForceMode2D.Impulse);
    }
}
