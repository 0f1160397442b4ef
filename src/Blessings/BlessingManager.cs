using System;
using System.Collections.Generic;
using System.Linq;
using Architecture;
using Custom;
using Custom.Values;
using Managers;
using Models;
using Player;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using Zenject;

namespace Blessings
{
    /// <summary>
    /// Saved snapshot of the slot states and the owned blessings.
    /// </summary>
    [Serializable]
    public class BlessingManagerData
    {
        public readonly List<BlessingSlotData> BlessingSlotsData;
        public readonly List<BlessingData> BlessingsData;
        
        public BlessingManagerData(List<BlessingSlotData> blessingSlotsData, List<BlessingData> blessingsData)
        {
            this.BlessingSlotsData = blessingSlotsData;
            this.BlessingsData = blessingsData;
        }
    }

    /// <summary>
    /// A slot costs Cost to unlock; Open is one-way and nothing here closes it again.
    /// </summary>
    public class BlessingSlot
    {
        public bool IsOpen { get; private set; }
        
        public int Cost { get; private set; }
        
        public void Open()
        {
            IsOpen = true;
        }

        public BlessingSlot(bool isOpen, int cost)
        {
            IsOpen = isOpen;
            Cost = cost;
        }
    }

    /// <summary>
    /// Holds the owned blessings plus shared chance values that blessings modify; most start at 0,
    /// PositivePotionChence at 3 and HealDropChence at 8.
    /// </summary>
    public class BlessingsManager : ImprovementManager<IBlessing, BlessingSettings,
        BlessingData>
    {
        public readonly ModifiableValue PositivePotionChence;
        public readonly ModifiableValue PositivePotionEfficiency;
        public readonly ModifiableValue DoubleArtifactChence;
        public readonly ModifiableValue ArtifactFromMonsterChence;
        public readonly ModifiableValue DoubleMoneyDropChence;
        public readonly ModifiableValue HealDropChence;
        
        public bool HasReroll = false;

        /// <summary>
        /// Field injection happens after construction, so the factory cannot be used in the
        /// constructor.
        /// </summary>
        [Inject] private BlessingFactory blessingFactory;
        
        public BlessingsManager(PlayerStateBehaviour player) : base(player)
        {
            PositivePotionEfficiency = new ModifiableValue(0);
            PositivePotionChence = new ModifiableValue(3);
            DoubleArtifactChence = new ModifiableValue(0);
            ArtifactFromMonsterChence = new ModifiableValue(0);
            DoubleMoneyDropChence = new ModifiableValue(0);
            HealDropChence = new ModifiableValue(8);
        }

        /// <summary>
        /// Null is ignored, and only one blessing per Type is kept; a second one of the same Type
        /// is dropped silently.
        /// </summary>
        public override void Add(IBlessing blessing)
        {
            if (blessing == null)
                return;

            if (Get(blessing.SavableData.Type) == null)
                base.Add(blessing);
        }

        /// <summary>
        /// Cancels the effect before disposing and unlisting; null is ignored.
        /// </summary>
        public void Remove(IBlessing blessing)
        {
            if (blessing == null)
                return;
            
            blessing.Cancel();
            blessing.Dispose();
            Improvements.Remove(blessing);
        }

        /// <summary>
        /// Matches by Type string, not by reference; blessing must not be null.
        /// </summary>
        public bool HasBlessing(IBlessing blessing)
        {
            return Get(blessing.SavableData.Type) != null;
        }

        public IBlessing Get(string type)
        {
            // Returns null when no blessing of that Type is held.
            return Improvements.FirstOrDefault(a => a.SavableData.Type == type);
        }

        public void SetBlessing(BlessingData[] savedData)
        {
            // Goes through base.Add, so the null and per-Type checks of Add here are not applied.
            foreach (var data in savedData)
            {
                var blessing = blessingFactory.Create(data);
                base.Add(blessing);
            }
        }
        
        public override void Load(BlessingData[] savedData)
        {
            // Same as SetBlessing: entries go through base.Add directly.
            foreach (var data in savedData)
            {
                var blessing = blessingFactory.Create(data);
                base.Add(blessing);
            }
        }
    }
}
