/*
 * Keeps at most one buff per runtime type for the injected player. Repeat adds upgrade that buff,
 * and removes downgrade it until the last level is cancelled and disposed.
 */
using System;
using System.Collections.Generic;
using Buffs;
using Zenject;

namespace Managers {
    public class BuffManager {
        public Dictionary<Type, IBuff> Buffs = new Dictionary<Type, IBuff>();
        private PlayerStateBehaviour player;

        [Inject]
        private void Init(PlayerStateBehaviour player) {
            this.player = player;
        }

        /// <summary>
        /// A repeat add of the same type upgrades the stored buff; the passed instance is neither
        /// applied nor stored.
        /// </summary>
        public void Add(IBuff buff) {
            if (Buffs.ContainsKey(buff.GetType())) {
                Buffs[buff.GetType()].Upgrade();
            } else {
                Buffs.Add(buff.GetType(), buff);
                buff.Apply(player);
            }
        }

        public void Remove(Type type) {
            if (!Buffs.TryGetValue(type, out IBuff buff)) {
                return;
            }

            // More than one SavableData entry means a level can be dropped; otherwise the buff
            // leaves the dictionary before Cancel and Dispose.
            if (buff.SavableData.Count > 1) {
                buff.DownGrade();
            } else {
                Buffs.Remove(type);
                buff.Cancel();
                buff.Dispose();
            }
        }

        public void Reset() {
            Buffs.ForEach(buff => {
                buff.Value.Cancel();
                buff.Value.Dispose();
            });
            Buffs.Clear();
        }
    }
}
