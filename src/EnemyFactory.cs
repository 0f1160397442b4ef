/*
 * Spawns an enemy prefab through the injected Zenject container, under a parent transform at a
 * given position, and starts its state machine.
 */
using System;
using Communicate;
using UnityEngine;
using Zenject;

public class EnemyFactory
{
    private DiContainer container;

    [Inject]
    void Init(DiContainer container)
    {
        this.container = container;
    }

    public EnemyStateBehaviour Create(GameObject gameObject, Transform transform, Vector3 position, 
        Func<StateBehaviour, State> startState)
    {
        var entity = container.InstantiatePrefabForComponent<EnemyStateBehaviour>(gameObject, position, Quaternion.identity, transform);
        // States are configured before the start state is built, because the startState callback
        // receives the freshly spawned entity.
        entity.ConfigureStates();
        entity.StateMachine.SetState(startState(entity));
        return entity;
    }
}
