/*
 * Serializable per-buff save data whose Count is the stack level, starting at 1.
 */
using System;
using Custom;

namespace Buffs
{
    [Serializable]
    public class BuffData : ImprovementData
    {
        public int Count = 1;
    }
}
