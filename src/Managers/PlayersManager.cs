/*
 * Holds the active player instance, every registered player and the chosen player type as a
 * reactive string. AddPlayer registers and activates a new instance, while ChangeActivePlayer only
 * switches which one is active. Both publish the new player on OnPlayerChanged so subscribers can
 * rebind. Input toggling goes to the active player unless IgnoreEnablePlayerInput is set.
 */
using System.Collections.Generic;
using Hub;
using Models.Memento;
using Player;
using UniRx;

namespace Managers
{
    public class PlayersManager
    {
        public ReactiveProperty<string> CurrentPlayerType;
        public List<PalleteData> PalletesData;
        public List<ResettablePlayerData> HubPlayersData;
        public PlayerStateBehaviour Player { get; private set; }
        
        /// <summary>
        /// Gives the runtime class name with its namespace, and throws when no player has been set
        /// yet.
        /// </summary>
        public string GetPlayerType => Player.GetType().ToString();

        private PlayersSettings playersSettings;

        public List<PlayerStateBehaviour> Players { get; } = new List<PlayerStateBehaviour>();

        public Subject<PlayerStateBehaviour> OnPlayerChanged = new Subject<PlayerStateBehaviour>();

        public bool IgnoreEnablePlayerInput;
        
        public PlayersManager(PlayersSettings playersSettings)
        {
            this.playersSettings = playersSettings;
            // Starts as the default player's name until Load supplies a saved one.
            CurrentPlayerType = new ReactiveProperty<string>(playersSettings.DefaultPlayer.PlayerName);
        }

        public void AddPlayer(PlayerStateBehaviour playerStateBehaviour)
        {
            // The instance is added even if already in the list, and it becomes the active player
            // immediately.
            Players.Add(playerStateBehaviour);
            Player = playerStateBehaviour;
            OnPlayerChanged.OnNext(playerStateBehaviour);
        }
        public void ChangeActivePlayer(PlayerStateBehaviour player)
        {
            Player = player;
            OnPlayerChanged.OnNext(player);
        }

        public void Load(string currentPlayerName)
        {
            // A null or empty saved name falls back to the default player, so the type is never
            // left blank.
            CurrentPlayerType.Value = !currentPlayerName.IsNullOrEmpty()
                ? currentPlayerName
                : playersSettings.DefaultPlayer.PlayerName;
        }

        public void EnablePlayerInput(bool status)
        {
            // The ignore flag wins over any request, and with no active player the call does
            // nothing.
            if (IgnoreEnablePlayerInput) return;
            if (Player != null) Player.PlayerInputManager.SetActive(status);
        }
    }
}
