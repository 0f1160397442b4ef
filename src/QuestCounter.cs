/*
 * Tracks quest progress as a "counter/requested" string and pushes it through a reactive property,
 * so bound UI updates whenever the count changes.
 */
using UniRx;

[System.Serializable]
public class QuestCounter
{
    private int requersted;
    private int counter;
    public ReactiveProperty<string> CounterText;
    public QuestCounter(int requersted, int counter)
    {
        this.requersted = requersted;
        this.counter = counter;
        // Seeds the property so subscribers see the starting text, e.g. "0/5", right away.
        CounterText = new ReactiveProperty<string>(GetCounter());
    }
    public string GetCounter()
    {
        return $"{counter}/{requersted}";
    }
    public void UpdateCounter(int count)
    {
        counter = count;
        // Force-notify emits even when the text is unchanged, for example when 3 is set twice in a
        // row.
        CounterText.SetValueAndForceNotify(GetCounter());
    }
}
