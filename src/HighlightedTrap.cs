/*
 * A TriggeredObject with empty Show and Hide, so it only raises trigger events.
 */
using Managers;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

public class HighlightedTrap : TriggeredObject
{
    public override void Show()
    {
    }

    public override void Hide()
    {
    }
}
