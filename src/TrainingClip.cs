/*
 * Immutable training step: a panel index, an animator id, text, and a UniRx Unit stream used as
 * its condition.
 */
using System;
using UniRx;

public class TrainingClip
{
    public readonly int PanelIndex;
    public readonly string AnimatorId;
    public readonly IObservable<Unit> Condition;
    public readonly string Text;

    public TrainingClip(int panelIndex, string animatorId, IObservable<Unit> condition, string text)
    {
        PanelIndex = panelIndex;
        AnimatorId = animatorId;
        Condition = condition;
        Text = text;
    }
}
