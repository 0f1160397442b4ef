/*
 * Serializable blessing save data; it adds nothing beyond ImprovementData.
 */
using System;
using Custom;
using Sirenix.Serialization;
using UnityEngine.Serialization;

namespace Blessings
{
    [Serializable]
    public class BlessingData : ImprovementData
    {
    }
}
