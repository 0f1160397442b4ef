/*
 * Picks a player prefab when the object is constructed, instantiates it and registers it with the
 * players manager. Initialize then restores or rerolls the player's color palette from the saved
 * permanent game data. Both steps return early when the location generation type is
 * "BeachLocation", so the player field stays unset only in the case where Initialize never reads
 * it. Zenject calls Initialize after construction, so the spawned player already exists when its
 * palette is applied.
 */
using Architecture;
using Managers;
using Models;
using Models.Memento;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using System.Linq;

namespace Player {
    public class AutoPlayerSpawner : IInitializable {
        
        GameManager gameManager;
        LocationManager locationManager;
        PlayerStateBehaviour player;
        
        public AutoPlayerSpawner(PlayersSettings playersSettings,
                                 PlayersManager  playersManager,
                                 IInstantiator   instantiator,
                                 LocationManager locationManager,
                                 GameManager gameManager)
        {
            this.gameManager = gameManager;
            this.locationManager   = locationManager;
            if (locationManager.CurrentGenerationType == "BeachLocation") {
                return;
            }

            PlayerStateBehaviour playerPref;
            // Each null-conditional link makes the lifted comparison false when any part of the
            // saved data is missing, so a fresh save falls back to the default player; an empty
            // type string does too.
            if (gameManager.GameData.Value?.PermanentGameData?.LastPlayerType?.Length > 0) {
                string playerType = gameManager.GameData.Value.PermanentGameData.LastPlayerType;
                playerPref = playersSettings.GetPlayer(playerType);
            }
            else {
                playerPref = playersSettings.DefaultPlayer;
            }
            
            var playerStateBehaviour = instantiator.InstantiatePrefabForComponent<PlayerStateBehaviour>(playerPref);
            
            playersManager.AddPlayer(playerStateBehaviour);

            player = playerStateBehaviour;
        }

        public void Initialize() {
            if (locationManager.CurrentGenerationType == "BeachLocation") {
                return;
            }
            // A living player keeps the saved palette. When the saved data is null, both lifted
            // comparisons are false, so neither branch runs and the prefab's own colors stay.
            if (gameManager.GameData.Value?.PermanentGameData?.LastPlayerPallete >= 0 && gameManager.GameData.Value?.PermanentGameData?.IsPlayerDead == false) {
                player.ColorManager.ChangeToPalette(gameManager.GameData.Value.PermanentGameData.LastPlayerPallete);
            }
            else if (gameManager.GameData.Value?.PermanentGameData?.IsPlayerDead == true) {
                int lastPlayerPalette = gameManager.GameData.Value.PermanentGameData.LastPlayerPallete;
                var list              = new List<ColorData.ColorPallete>(player.PlayerStats.ColorData.ColorPalletes);
                // An unset (-1) or out-of-range saved index cannot be excluded from the pick, so
                // any random palette is taken.
                if (lastPlayerPalette == -1 || lastPlayerPalette >= list.Count) {
                    player.ColorManager.ChangeRandomColorPallete();
                    return;
                }
                // The int overload excludes the upper bound, so -1 is one of Count + 1 equally
                // likely results, and in that case the palette is left as it is.
                int random = Random.Range(-1, list.Count);
                if (random == -1) {
                    return;
                }
                // Removing the old palette and putting a placeholder back in its slot restores
                // every other palette's original index, so IndexOf returns a full-list index. With
                // four palettes and saved index 2, the result is 0, 1 or 3.
                list.RemoveAt(lastPlayerPalette);
                var palete = list.GetRandomElement();
                list.Insert(lastPlayerPalette, default);
                var val = list.IndexOf(palete);
                player.ColorManager.ChangeToPalette(val);
            }
        }
    }
}
