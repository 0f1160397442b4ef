using System;
using UniRx;
using UnityEngine;

/// <summary>A reactive Transform: the current target of a player, an enemy or a target finder.</summary>
[Serializable]
public class TransformReactiveProperty : ReactiveProperty<Transform>
{
    /// <summary>
    /// The initial value is null.
    /// </summary>
    public TransformReactiveProperty() { }

    public TransformReactiveProperty(Transform initialValue) : base(initialValue) { }
}
