/*
 * Fills a regular swamp level from map graph output after the base generation step. It adds
 * ground, interest and chest positions to the shared collections. It spawns a brownie at each
 * brownie position and a random enemy prefab at each enemy position. Human enemies come from their
 * own prefab array and are registered both as human enemies and as ordinary enemies.
 */
using InsaneScatterbrain.MapGraph;
using System.Collections.Generic;
using UnityEngine;

public class MapGraphSwampManager : MapGraphManager
{
    [SerializeField] private QuestableBrownie brownie;
    [SerializeField] protected EnemyStateBehaviour[] humanEnemiesPrefabs;

    protected override void OnGenerate(IReadOnlyDictionary<string, object> result)
    {
        base.OnGenerate(result);

        // Ground is optional here. Interests, Chests, Enemies and Human Enemies are read with the
        // indexer and throw KeyNotFoundException if missing.
        if (result.TryGetValue("Ground", out var ground))
        {
            ((Vector2Int[])ground).ForEach(x => GroundPositions.Add(x));
        }

        var enemiesPositions = (Vector2Int[])result["Enemies"];
        var humanEnemiesPositions = (Vector2Int[])result["Human Enemies"];

        var brownieName = "Brownie";
        // A missing Brownie key and a null value both skip spawning.
        if (result.ContainsKey(brownieName) && result[brownieName] is not null)
        {
            ((Vector2Int[])result[brownieName]).ForEach(position =>
            {
                container.InstantiatePrefabForComponent<QuestableBrownie>(brownie, new Vector3(position.x, position.y), Quaternion.identity, mainParent);
            });
        }

        var interests = (Vector2Int[])result["Interests"];
        foreach (var interest in interests)
        {
            Interests.Add(interest);
        }
        var chests = (Vector2Int[])result["Chests"];
        foreach (var chest in chests)
        {
            Chests.Add(chest);
        }
        // The harder prefab set is used once difficulty is at or above harderDifficulty.
        var enemies = GameManager.Difficulty.Value >= harderDifficulty ? HarderEnemiesPrefabs : EnemiesPrefabs;
        enemiesPositions.ForEach(position =>
        {
            // Range with int bounds excludes the maximum, so three prefabs give an index of 0, 1
            // or 2.
            var prefab = enemies[UnityEngine.Random.Range(0, enemies.Length)].gameObject;
            // Each spawned enemy starts in its default idle state.
            EnemyStateBehaviour instance = EnemyFactory.Create(prefab, enemiesParent, new Vector3(position.x, position.y), stateBehaviour => stateBehaviour.IdleStateDefault);

            AddEnemy(instance);
        });
        humanEnemiesPositions.ForEach(position =>
        {
            var prefab = humanEnemiesPrefabs[UnityEngine.Random.Range(0, humanEnemiesPrefabs.Length)].gameObject;
            EnemyStateBehaviour instance = EnemyFactory.Create(prefab, enemiesParent, new Vector3(position.x, position.y), stateBehaviour => stateBehaviour.IdleStateDefault);

            AddHumanEnemy(instance);
            AddEnemy(instance);
        });
    }
}
