/*
 * Story step whose StartStory fires an inspector-assigned event; Enabled is false unless a
 * subclass overrides it, and StoryTrigger uses it to choose a step.
 */
using UnityEngine;
using UnityEngine.Events;

public class StoryElement : MonoBehaviour
{
    public virtual bool Enabled { get; }
    [SerializeField] private UnityEvent StartEvent = new UnityEvent();

    public void StartStory()
    {
        StartEvent?.Invoke();
    }
}
