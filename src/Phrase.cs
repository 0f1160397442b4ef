using System;

/// <summary>
/// One line of an NPC's dialogue: its text (worked out anew on each read, so a line that counts the player's
/// actions shows the current counts), the stream that says when the line is done (true), and what to do when it shows.
/// </summary>
public class Phrase
{
    private readonly Func<string> phraseKey;

    /// <summary>
    /// A null text source reads as an empty string, never null.
    /// </summary>
    public string PhraseKey => phraseKey?.Invoke() ?? string.Empty;
    public IObservable<bool> Trigger { get; }
    /// <summary>
    /// May be null when nothing runs on entry.
    /// </summary>
    public Action OnEnter { get; }

    public Phrase(Func<string> phraseKey, IObservable<bool> trigger, Action onEnter = null)
    {
        this.phraseKey = phraseKey;
        Trigger = trigger;
        OnEnter = onEnter;
    }
}
