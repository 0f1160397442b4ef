/*
 * A serializable container holding one string, Type.
 */
using System;
using UnityEngine;
using TypeReferences;
using Zenject;
using InsaneScatterbrain;
using DG.Tweening;

namespace Custom
{
    [Serializable]
    public class ImprovementData
    {
        public string Type;
    }
}
