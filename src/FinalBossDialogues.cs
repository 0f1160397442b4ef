/*
 * Chooses which story plays when the final boss enters its talk state: the first entry in
 * storyElements whose Enabled is true, or defaultStoryElement when none is. SetKillBoss forwards
 * the boss kill to the story controller.
 */
using Actors.Enemies.Bosses;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

public class FinalBossDialogues : MonoBehaviour
{
    [SerializeField] private FinalBoss finalBoss;
    [SerializeField] private StoryElement[] storyElements;
    [SerializeField] private StoryElement defaultStoryElement;

    private StoryDialoguesController dialoguesController;

    [Inject]
    private void Init(StoryDialoguesController dialoguesController)
    {
        this.dialoguesController = dialoguesController;
    }

    private void Awake()
    {
        finalBoss.OnTalkStateEnter
            .Subscribe(_ =>
            {
                // Array order sets the priority when several elements are enabled.
                var storyElement = storyElements.FirstOrDefault(x => x.Enabled);
                
                if (storyElement == null)
                {
                    defaultStoryElement.StartStory();
                    return;
                }
                
                storyElement.StartStory();
            })
            .AddTo(this);
    }

    public void SetKillBoss()
    {
        dialoguesController.SetFinallBossKilled();
    }
}
