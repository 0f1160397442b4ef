/*
 * Holds the game's unlock record. Init builds defaults from the artifacts that need no unlock and
 * a fixed list of perks. Save returns the live object. Load replaces it, or rebuilds the defaults
 * when given null.
 */
using System.Collections.Generic;
using System.Linq;
using Models;
using Perks;
using UnityEngine;

namespace Managers
{
    public class UnlockManager
    {
        public GameUnlockData UnlockedData { get; private set; }

        private ResourcesManager resourcesManager;

        public UnlockManager(ResourcesManager resourcesManager)
        {
            this.resourcesManager = resourcesManager;
            Init();
        }

        public GameUnlockData Save()
        {
            return UnlockedData;
        }

        public void Load(GameUnlockData unlockData)
        {
            if (unlockData != null)
            {
                UnlockedData = unlockData;
            }
            else
            {
                Init();
            }
        }

        private void Init()
        {
            // This query is deferred and is materialized by ToList when UnlockedData is built.
            IEnumerable<string> unlockedArtifacts =
                (from artifactSettings in resourcesManager.Artifacts.Values
                 where !artifactSettings.NeedUnlock
                 select artifactSettings.Id);

            // Perks are identified by Type.ToString, which gives the namespace-qualified type
            // name, with a plus sign for nested types.
            List<string> defaultUnlockedPerks = new List<string>()
            {
                             (typeof(AttackStaminaCostPerk)).ToString(),
                     (typeof(BlockStaminaCostPerk)).ToString(),
                     (typeof(ShootStaminaCostPerk)).ToString(),
                     (typeof(ShootStaminaCostInBowAttackStatePerk)).ToString(),
                     (typeof(MinePerks.MineRadiusPerk)).ToString(),
                     (typeof(WarriorJumpPerks.JumpRadiusPerk)).ToString(),
                     (typeof(RoguePerks.KnifeCount)).ToString(),
            };

            UnlockedData = new
            (
                new Dictionary<string, GameUnlockData.PlayerUnlockData>(),
                new List<string>(),
                new List<string>(),
                                    defaultUnlockedPerks,
                    new List<string>(),
                    unlockedArtifacts.ToList()
            );

        }
    }
}
