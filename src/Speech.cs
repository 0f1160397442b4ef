/*
 * One line of speech: its text, how long it lasts, and an optional callback that defaults to null.
 */
using System;

public class Speech
{
    public readonly string Text;
    public readonly float Duration;
    public readonly Action Action;

    public Speech(string text, float duration, Action action = null)
    {
        Text = text;
        Duration = duration;
        Action = action;
    }
}
