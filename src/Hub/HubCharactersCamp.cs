/*
 * Builds a ring of selectable characters around the camp and lets the player swap the controlled
 * character for one of them. Start runs once: it decides which character prefabs to spawn from
 * save and unlock data, places them on a circle, assigns colour palettes, and hands the resulting
 * palette and hub data to PlayersManager before saving. Reactive subscriptions on CampInputManager
 * then move the selection left or right and apply the chosen character, but only while
 * playersSelectionEnabled is set and cutscene has been found. Act reopens the ring when the
 * current character interacts with the camp, and ApplyPlayer closes it again. EnableAfterCutScene
 * opens it once after the slot-count cutscene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Architecture;
using Cinemachine;
using Models;
using static Models.ColorData;
using Models.Memento;
using Player;
using UI.Windows;
using UnityEngine;
using Managers;
using Polyperfect.Common;
using Sirenix.Utilities;
using UniRx;
using Zenject;

namespace Hub
{
    public class HubCharactersCamp : MonoBehaviour, IActionable
    {
        /// <summary>
        /// Radius of the character ring, measured from the camp's position.
        /// </summary>
        [SerializeField] private float spawnDistance = 1f;
        /// <summary>
        /// Both values are in degrees; CircleAction places ring slot i at angleStep * i +
        /// radialOffset.
        /// </summary>
        [SerializeField] private float radialOffset = 90f;
        [SerializeField] private float angleStep = -90f;
        [SerializeField] private AudioListener campListener;
        /// <summary>
        /// Local z given to the selected character and reset to 0 by UnSelectPlayer; the outliner
        /// follows the selected character's position.
        /// </summary>
        [SerializeField] private float zForOutlineShowing = 5f;
        [SerializeField] private Vector3 positionOffset;
        [SerializeField] private GameObject outliner;
        [SerializeField] private ActionedObject actionedObject;
        [SerializeField] private HighlightedObject highlightedObject;

        private PlayersSettings playersSettings;
        private PlayersManager playersManager;
        private IInstantiator instantiator;
        private CampInputManager campInputManager;
        private GameManager gameManager;
        private AudioManagerFmod audioManager;
        private CharacterDescriptionWindow characterDescriptionWindow;
        private PauseWindowPresenter pauseWindowPresenter;
        /// <summary>
        /// Ring members by slot index; ApplyPlayer leaves a null in the slot the applied character
        /// left, and Act refills the first null slot.
        /// </summary>
        private List<PlayerStateBehaviour> players = new List<PlayerStateBehaviour>();
        private HubManager hubManager;
        private PlayerStateBehaviour originalPlayer;
        private bool playersSelectionEnabled;
        /// <summary>
        /// Ring index of the highlighted character; EnablePlayerSelections resets it to 0.
        /// </summary>
        private int currentSelectedPlayer;
        /// <summary>
        /// Palettes already taken by any ring member, compared with Equals, so later characters
        /// avoid them when a palette is picked at random.
        /// </summary>
        private List<ColorPallete> usedPalletes = new List<ColorPallete>();
        /// <summary>
        /// One entry per ring member that got a palette decision, handed to PlayersManager and
        /// saved.
        /// </summary>
        private List<PalleteData> palletesData = new List<PalleteData>();
        private List<ResettablePlayerData> playerDatas = new List<ResettablePlayerData>();
        private PlayerTypeData playerTypeSave;
        private FMOD.Studio.EventInstance fireSound;
        private UnlockManager unlockManager;
        private const float SelectedScale = 1.3f;
        private TrainingDialogueController trainingDialogueController;
        /// <summary>
        /// Set once a character has been given no palette (index -1), so random picks afterwards
        /// cannot choose -1 again.
        /// </summary>
        private bool isNonPalleteUsed;
        private SlotCountCutsceneStarter cutscene;
        /// <summary>
        /// World z of the character that last used the camp, restored by ApplyPlayer; it stays 0
        /// until Act has run.
        /// </summary>
        private float characterZ;
        /// <summary>
        /// Makes EnableAfterCutScene run only once.
        /// </summary>
        private bool enabledAfterCutscene;

        [Inject]
        private void Init(PlayersSettings playersSettings, PlayersManager playersManager, IInstantiator instantiator,
            CameraManager cameraManager, CampInputManager campInputManager,
            HubInstaller hubInstaller, GameManager gameManager, AudioManagerFmod audioManager,
            TrainingDialogueController trainingDialogueController, CharacterDescriptionWindow characterDescriptionWindow,
            PauseWindowPresenter pauseWindowPresenter, UnlockManager unlockManager, HubManager hubManager)
        {
            this.playersSettings = playersSettings;
            this.playersManager = playersManager;
            this.instantiator = instantiator;
            this.campInputManager = campInputManager;
            this.gameManager = gameManager;
            this.audioManager = audioManager;
            this.trainingDialogueController = trainingDialogueController;
            this.characterDescriptionWindow = characterDescriptionWindow;
            this.pauseWindowPresenter = pauseWindowPresenter;
            this.unlockManager = unlockManager;
            this.hubManager = hubManager;
        }

        /// <summary>
        /// Runs to the end only when unlock data exists; otherwise it spawns just the default
        /// player at the hub position and turns off interaction with the camp.
        /// </summary>
        private void Start()
        {
            // Number of ring slots to fill on a fresh setup; one more character, of the last
            // played type, is added after the loop.
            int count = gameManager.CurrentPlayerSlots.Value;
            int? lastPlayerPallete = gameManager.GameData.Value?.PermanentGameData?.LastPlayerPallete;
            List<PalleteData> savedPalletes = gameManager.GameData.Value?.PermanentGameData?.PalletesData != null
                ? new List<PalleteData>(gameManager.GameData.Value.PermanentGameData.PalletesData)
                : null;
            GameUnlockData unlockData = gameManager.GameData.Value?.PermanentGameData?.GameUnlockData;

            if (unlockData == null)
            {
                PlayerStateBehaviour player =
                    instantiator.InstantiatePrefabForComponent<PlayerStateBehaviour>(playersSettings.DefaultPlayer,
                        hubManager.PlayerPosition, Quaternion.identity, transform);
                playersManager.AddPlayer(player);
                actionedObject.enabled = false;
                highlightedObject.enabled = false;
                return;
            }

            List<ResettablePlayerData> savedHubData = gameManager.GameData.Value?.PermanentGameData?.HubPlayersData;
            List<string> avialablePerks = new List<string>(unlockManager.UnlockedData.UnlockedPerks); 
            // Falls back to the default prefab's short type name when no last type is saved, while
            // other lookups compare against GetType().ToString().
            string lastPlayerType = gameManager.GameData.Value?.PermanentGameData?.LastPlayerType?.Length > 0 ? gameManager.GameData.Value.PermanentGameData.LastPlayerType : playersSettings.DefaultPlayer.GetType().Name;
            // The last played type is excluded here because it is added separately after the loop.
            List<string> availablePlayersTypes = unlockManager.UnlockedData.UnlockedPlayers.Where(x => x != lastPlayerType).ToList();

            List<PlayerStateBehaviour> createdPlayers = new List<PlayerStateBehaviour>();
            // Fresh setup: unlocked types are drawn at random without repeats first, then the
            // default prefab once, then random unlocked types (repeats allowed), and finally the
            // default prefab again.
            if (savedHubData.IsNullOrEmpty() || unlockData == null)
            {
                for (int i = 0; i < count; i++)
                {
                    if (availablePlayersTypes.Any())
                    {
                        string playerType = availablePlayersTypes.GetRandomElement();
                        availablePlayersTypes.Remove(playerType);
                        createdPlayers.Add(GetPlayerPrefab(playerType));
                        continue;
                    }
                    
                    if (!createdPlayers.Contains(playersSettings.DefaultPlayer))
                    {
                        createdPlayers.Add(playersSettings.DefaultPlayer);
                        continue;
                    }

                      
                    if (unlockManager.UnlockedData.UnlockedPlayers.Any())
                    {
                        createdPlayers.Add(GetPlayerPrefab(unlockManager.UnlockedData.UnlockedPlayers.GetRandomElement()));
                        continue;
                    }
                        
                    createdPlayers.Add(playersSettings.DefaultPlayer);
                }
            }
            else
            {
                 // With saved hub data the ring is rebuilt from it in the saved order, one prefab
                 // per entry.
                 createdPlayers.AddRange(savedHubData.Select(x => GetPlayerPrefab(x.PlayerType)));
            }

            // On a fresh setup the last played type joins the ring and the list is sorted by
            // prefab name, so slot order does not depend on the random draw.
            if (savedHubData.IsNullOrEmpty() && unlockData != null)
            {
                PlayerStateBehaviour player = GetPlayerPrefab(lastPlayerType);
                createdPlayers.Add(player);
                createdPlayers = createdPlayers.OrderBy(x => x.name).ToList();
            }

            // Each prefab is spawned on its ring slot, made inactive, and given its saved state
            // and a palette; null entries are skipped.
            CircleAction(createdPlayers.Count, (index, direction) =>
            {
                PlayerStateBehaviour player = createdPlayers[index];
                if (player != null)
                {
                    PlayerStateBehaviour createdPlayer = instantiator.InstantiatePrefabForComponent<PlayerStateBehaviour>(player, transform.position + direction * spawnDistance, Quaternion.identity, transform);
                    createdPlayer.Listener.enabled = false;
                    createdPlayer.transform.position += positionOffset;
                    createdPlayer.IsAutoLoad = false;
                    createdPlayer.SetActive(false);
                    createdPlayer.Inventory.LoadFirstTime(avialablePerks);
                    // Raises the grounded counter by 10 for every ring member.
                    createdPlayer.isGroundedIndex.Value += 10;
                    players.Add(createdPlayer);
                    
                    // A character whose type has a saved entry is made active in PlayersManager
                    // and loaded from that entry.
                    if (savedHubData != null && !savedHubData.IsNullOrEmpty())
                    {
                        ResettablePlayerData resettablePlayerData =
                            savedHubData.FirstOrDefault(x => x.PlayerType == createdPlayer.GetType().ToString());

                        if (resettablePlayerData != null)
                        {
                            SelectPlayer(createdPlayer);
                            createdPlayer.Load(resettablePlayerData);
                        }
                    }

                    // The snapshot is taken after any load so playerDatas reflects saved state;
                    // stats are dropped from it.
                    ResettablePlayerData resettableData = createdPlayer.SaveResettable();
                    resettableData.PlayerStatsData = null;
                    playerDatas.Add(resettableData);

                    // The last played character keeps its palette: -1 marks that the no-palette
                    // option is taken, any other value marks that palette as used.
                    if (lastPlayerPallete.HasValue && createdPlayer.GetType().ToString() == lastPlayerType)
                    {
                        if (lastPlayerPallete == -1)
                        {
                            isNonPalleteUsed = true;
                        }
                        else
                        {
                            ColorPallete colorPallete = createdPlayer.PlayerStats.ColorData.ColorPalletes[lastPlayerPallete.Value];
                            usedPalletes.Add(colorPallete);
                        }
                    }

                    // Palettes of this character not yet taken by an earlier ring member; computed
                    // before any palette is assigned below.
                    var remainColors = createdPlayer.PlayerStats.ColorData.ColorPalletes.Where(x => !usedPalletes.Any(k => k.Equals(x))).ToArray();
                    // Without a saved last palette every character is recorded with -1; this
                    // return leaves only the lambda, so the loop continues.
                    if (gameManager.GameData?.Value?.PermanentGameData?.LastPlayerPallete == null || unlockData == null)
                    {
                        palletesData.Add(new PalleteData(createdPlayer.GetType().ToString(), -1));
                        return;
                    }
                    
                    // Saved palettes are consumed per entry: removing the match lets a second
                    // character of the same type take the next saved entry. A character with no
                    // matching entry gets no record.
                    if (!savedPalletes.IsNullOrEmpty())
                    {
                        PalleteData currentPlayerPallete = savedPalletes.FirstOrDefault(x => x.Type == createdPlayer.GetType().ToString());
                        if (currentPlayerPallete != null)
                        {
                            savedPalletes.Remove(currentPlayerPallete);
                            int palleteIndex = currentPlayerPallete.PalleteIndex;
                            if (palleteIndex != -1)
                            {
                                ColorPallete colorPallete = createdPlayer.PlayerStats.ColorData.ColorPalletes[palleteIndex];
                                usedPalletes.Add(colorPallete);
                                createdPlayer.ColorManager.ChangeToPalette(palleteIndex);
                            }
                            palletesData.Add(new PalleteData(createdPlayer.GetType().ToString(), palleteIndex));
                        }
                    }
                    else if (remainColors.Any())
                    {
                        // The range includes -1 (no palette) until a character has taken it; for
                        // example with 3 free palettes the result is -1..2, and 0..2 afterwards.
                        int randomPalleteIndex = isNonPalleteUsed ? UnityEngine.Random.Range(0, remainColors.Length) : UnityEngine.Random.Range(-1, remainColors.Length);
                        int colorIndex = 0;
                        ColorPallete randomPallete = new ColorPallete();
                        if (randomPalleteIndex == -1)
                        {
                            isNonPalleteUsed = true;
                            colorIndex = -1;
                        }
                        else
                        {
                            randomPallete = remainColors[randomPalleteIndex];
                            // The saved index is the position in the character's full palette
                            // list, not in remainColors.
                            colorIndex = createdPlayer.PlayerStats.ColorData.ColorPalletes.IndexOf(randomPallete);
                            createdPlayer.ColorManager.ChangeToPalette(randomPallete);
                            usedPalletes.Add(randomPallete);
                        }

                        palletesData.Add(new PalleteData(createdPlayer.GetType().ToString(), colorIndex));
                    }
                }
            });

            // Handles only the first movement value that arrives while selection is enabled,
            // because Pairwise below emits nothing for its first value. Pure up or down input is
            // ignored; any other non-zero input moves right when x > 0, otherwise left.
            campInputManager.Movement.Where(a => playersSelectionEnabled)
                .First()
                .Where(a => cutscene != null)
                .Where(movement => movement != Vector2.zero)
                .Where(movement => movement != Vector2.up &&
                                   movement != Vector2.down)
                .Subscribe(movement =>
                {
                    UnSelectPlayer(players[currentSelectedPlayer]);
                    currentSelectedPlayer = movement.x > 0 ? currentSelectedPlayer + 1 : currentSelectedPlayer - 1;

                    // Wraps around the ring: with 4 players, moving left from 0 gives 3 and moving
                    // right from 3 gives 0.
                    if (currentSelectedPlayer < 0)
                    {
                        currentSelectedPlayer = players.Count - 1;
                    }

                    if (currentSelectedPlayer >= players.Count)
                    {
                        currentSelectedPlayer = 0;
                    }

                    SelectPlayer(players[currentSelectedPlayer]);
                }).AddTo(this);
            
            // Pairwise lets a change through only on a transition from zero to non-zero input, so
            // holding the stick moves the selection by one slot.
            campInputManager.Movement.Where(a => playersSelectionEnabled)
                .Where(a => cutscene != null)
                .Pairwise()
                .Where(movement => movement.Previous == Vector2.zero && movement.Current != Vector2.zero)
                .Select(movement => movement.Current)
                .Where(movement => movement != Vector2.up &&
                                   movement != Vector2.down)
                .Subscribe(movement =>
                {
                    UnSelectPlayer(players[currentSelectedPlayer]);
                    currentSelectedPlayer = movement.x > 0 ? currentSelectedPlayer + 1 : currentSelectedPlayer - 1;

                    if (currentSelectedPlayer < 0)
                    {
                        currentSelectedPlayer = players.Count - 1;
                    }

                    if (currentSelectedPlayer >= players.Count)
                    {
                        currentSelectedPlayer = 0;
                    }

                    SelectPlayer(players[currentSelectedPlayer]);
                }).AddTo(this);

            // Holding Close while applying restores the character that opened the camp instead of
            // the highlighted one.
            campInputManager.Apply.Where(a => playersSelectionEnabled)
                .Where(a => cutscene != null)
                .Select(a => campInputManager.Close.Value ? originalPlayer : players[currentSelectedPlayer])
                .Where(player => player != null)
                .Do(player =>
                {
                    // Resets scale before the character leaves the ring.
                    player.transform.localScale = Vector3.one;
                    ApplyPlayer(player);
                    playersManager.PalletesData = palletesData;
                    gameManager.SaveAsync();
                })
                .DelayFrame(1)
                .Subscribe(a =>
                {
                    playersManager.Player.SetActive(true);
                    pauseWindowPresenter.Enabled = true;
                })
                .AddTo(this);
            
            // Looked up after the subscriptions, so their cutscene filters block input until this
            // point.
            cutscene = FindObjectOfType<SlotCountCutsceneStarter>();
            if (!cutscene.IsWorking)
            {
                // Without a running cutscene the ring opens immediately; otherwise the first ring
                // member is registered but kept inactive until EnableAfterCutScene.
                EnablePlayerSelections(true);
                SelectPlayer(players[0]);
            }
            else
            {
                playersManager.ChangeActivePlayer(players[0]);
                playersManager.Player.SetActive(false);
            }

            // Palette and hub data are handed over and saved even when nothing has been applied
            // yet.
            playersManager.PalletesData = palletesData;
            playersManager.HubPlayersData = playerDatas;
            gameManager.SaveAsync();
        }

        /// <summary>
        /// Deactivates every ring member and opens the selection with the first slot highlighted;
        /// IgnoreEnablePlayerInput stays set until ApplyPlayer clears it.
        /// </summary>
        public void EnableAfterCutScene()
        {
            if (enabledAfterCutscene)
            {
                return;
            }
            
            playersManager.IgnoreEnablePlayerInput = true;
            players.ForEach(x => x.SetActive(false));
            enabledAfterCutscene = true;
            EnablePlayerSelections(true);
            if (players?.Count > 0)
            {
                SelectPlayer(players[0]);
            }
        }

        /// <summary>
        /// Matches by full type name; when no prefab matches, First throws, and the error is logged
        /// and rethrown.
        /// </summary>
        private PlayerStateBehaviour GetPlayerPrefab(string playerType)
        {
            try
            {
                return playersSettings.AvailablePlayers.First(x => x.GetType().ToString() == playerType);
            }
            catch (Exception e)
            {
                Debug.LogError("Add Player Prefab inside of PlayersSettings with type: " + playerType);
                Console.WriteLine(e);
                throw;
            }
        }

        private void OnDisable()
        {
            fireSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            fireSound.release();
        }

        /// <summary>
        /// Ignored during training dialogue and before Start has found the cutscene.
        /// </summary>
        public void Act(GameObject actor)
        {
            if (trainingDialogueController.InDialogue || cutscene == null)
            {
                return;
            }

            // Kept so ApplyPlayer can put the chosen character back at this depth.
            characterZ = actor.transform.position.z;

            originalPlayer = actor.GetComponent<PlayerStateBehaviour>();
            originalPlayer.transform.SetParent(transform);
            // The actor takes the first empty slot, the one ApplyPlayer cleared. When no slot is
            // empty, it is not added to the ring.
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i] != null)
                {
                    continue;
                }

                players[i] = originalPlayer;
                break;
            }

            originalPlayer.SetActive(false);
            originalPlayer.Listener.enabled = false;
            originalPlayer.SaveResettable().PlayerStatsData = null;
            // Empties the active player list; ApplyPlayer adds the chosen character back.
            playersManager.Players.Clear();

            // Every ring member is put back on its slot, stopped and turned to face down.
            CircleAction(players.Count, (index, direction) =>
            {
                PlayerStateBehaviour player = players[index];
                player.Rigidbody.velocity = Vector2.zero;
                player.transform.position = transform.position + direction * spawnDistance;
                player.transform.position += positionOffset;
                player.PlayerInputManager.Direction.Value = Vector2.down;
            });

            // The camp's listener replaces the character's while the ring is open.
            campListener.enabled = true;
            pauseWindowPresenter.Enabled = false;
            EnablePlayerSelections(true);
            // EnablePlayerSelections has just reset the index, so this highlights slot 0.
            SelectPlayer(players[currentSelectedPlayer]);
        }

        /// <summary>
        /// Always resets the selection to slot 0 and enables player input, whether opening or
        /// closing.
        /// </summary>
        private void EnablePlayerSelections(bool isEnabled)
        {
            playersSelectionEnabled = isEnabled;
            currentSelectedPlayer = 0;
            campInputManager.PlayerInput.Enable();
            outliner.gameObject.SetActive(isEnabled);

            if (isEnabled)
            {
                characterDescriptionWindow.Open();
            }
            else
            {
                characterDescriptionWindow.Close();
            }
        }

        /// <summary>
        /// Gives each index a unit direction in the XY plane from (sin a, -cos a). With angleStep
        /// -90 and radialOffset 90, indexes 0..3 get 90, 0, -90 and -180 degrees: right (1,0), down
        /// (0,-1), left (-1,0) and up (0,1).
        /// </summary>
        private void CircleAction(int count, Action<int, Vector3> action)
        {
            float angle = angleStep;
            for (int i = 0; i < count; i++)
            {
                var radianAngle = (angle * i + radialOffset) * Mathf.Deg2Rad;
                var direction = new Vector3(Mathf.Sin(radianAngle), -Mathf.Cos(radianAngle));

                action.Invoke(i, direction);
            }
        }

        /// <summary>
        /// Makes the character the active one, shows its description, pushes it to the outline
        /// depth and moves the outliner onto it.
        /// </summary>
        private void SelectPlayer(PlayerStateBehaviour player)
        {
            playersManager.ChangeActivePlayer(player);
            characterDescriptionWindow.SetPlayer(player);
            player.transform.localPosition = new Vector3(player.transform.localPosition.x, player.transform.localPosition.y, zForOutlineShowing);
            outliner.transform.position = player.transform.position;
        }

        private void UnSelectPlayer(PlayerStateBehaviour player)
        {
            player.transform.localPosition = new Vector3(player.transform.localPosition.x, player.transform.localPosition.y, 0);
        }

        /// <summary>
        /// Clears the slot at the current index before EnablePlayerSelections resets that index to
        /// 0, so that order matters.
        /// </summary>
        private void ApplyPlayer(PlayerStateBehaviour player)
        {
            players[currentSelectedPlayer] = null;
            player.transform.SetParent(null);
            campListener.enabled = false;
            player.Listener.enabled = true;

            EnablePlayerSelections(false);
            playersManager.AddPlayer(player);
            // Restores the z recorded by Act and keeps x and y.
            player.transform.position = MyVector.ResetZAxis(player.transform.position, characterZ);
            playersManager.IgnoreEnablePlayerInput = false;
        }
    }

    /// <summary>
    /// Pairs a character's full type name with its palette index, where -1 means no palette.
    /// </summary>
    [Serializable]
    public class PalleteData
    {
        public string Type;
        public int PalleteIndex;

        public PalleteData(string type, int palleteIndex)
        {
            Type = type;
            PalleteIndex = palleteIndex;
        }
    }
}
