/*
 * Asset holding the selectable player prefabs and the current default, which ChangeDefaultPlayer
 * overwrites on the asset itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

namespace Player
{
    [CreateAssetMenu(fileName = "NewPlayersSettings", menuName = "Settings/Players", order = 0)]
    public class PlayersSettings : ScriptableObject
    {
        [field: SerializeField] public PlayerStateBehaviour DefaultPlayer { get; private set; }
        [field: SerializeField] public List<PlayerStateBehaviour> AvailablePlayers { get; private set; }

        public PlayerStateBehaviour GetPlayer(string playerType)
        {
            // Type.GetType resolves the name to a Type; First throws if no available player
            // reports that Type.
            var type = Type.GetType(playerType);
            return AvailablePlayers.First(player => player.Type == type);
        }

        public void ChangeDefaultPlayer(PlayerStateBehaviour player)
        {
            DefaultPlayer = player;
        }
    }
}
