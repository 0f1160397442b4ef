/*
 * Name gives the full name of the type enclosing a nested subclass, or null when the subclass is
 * not nested.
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
    public class ImprovementSettings
    {
        public string Name => GetType().DeclaringType?.ToString();
    }
}
