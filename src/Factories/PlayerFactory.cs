/*
 * Zenject factory that instantiates a player prefab through the container and returns the
 * PlayerStateBehaviour on the new copy with its dependencies injected. It takes the GameManager in
 * its constructor along with the container.
 */
using System;
using Architecture;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace Factories
{
    public class PlayerFactory : IFactory<PlayerStateBehaviour, PlayerStateBehaviour>
    {
        private DiContainer container;
        private GameManager gameManager;
        
        public PlayerFactory(DiContainer container, GameManager gameManager)
        {
            this.container = container;
            this.gameManager = gameManager;
        }

        public PlayerStateBehaviour Create(PlayerStateBehaviour prefab)
        {
            // No parent, position or rotation is passed, only the prefab.
            PlayerStateBehaviour player = container.InstantiatePrefabForComponent<PlayerStateBehaviour>(prefab);
            
            return player;
        }
    }
}
