/*
 * Starts one story step the first time a collider carrying any of the listed component types
 * enters this object's 2D trigger. It runs the first element whose Enabled is true, or the default
 * element when none is.
 */
using UnityEngine;
using System.Linq;
using TypeReferences;
using Communicate;
using UniRx;
using UniRx.Triggers;
using Sirenix.OdinInspector;
using Enemies.Bosses.SwampBoss;
using Sirenix.Utilities;

public class StoryTrigger : MonoBehaviour
{
    [SerializeField] private StoryElement[] storyElements;
    [SerializeField] private StoryElement defaultStoryElement;

    [SerializeField]
    private TypeReference[] triggerTypes = new TypeReference[] { new TypeReference(typeof(PlayerStateBehaviour)) };

    private void Awake()
    {
        gameObject.OnTriggerEnter2DAsObservable()
            .Where(IsTriggeredBy)
            .Select(x => x.GetComponent<PlayerStateBehaviour>())
            .Take(1) // not First: a trigger never entered completes empty as its scene unloads
            .Subscribe(player =>
            {
                // Elements are checked in array order, so the earliest enabled entry wins when
                // several are enabled.
                if (storyElements.FirstOrDefault(x => x.Enabled) == null)
                {
                    defaultStoryElement.StartStory();
                    return;
                }
                storyElements.First(x => x.Enabled).StartStory();
            })
            .AddTo(this);
    }

    private bool IsTriggeredBy(Collider2D collider)
    {
        // Disabling this component blocks triggering without ending the subscription, so an entry
        // after re-enabling can still fire it.
        return enabled && triggerTypes.Any(type => collider.TryGetComponent(type.Type, out _));
    }
}
