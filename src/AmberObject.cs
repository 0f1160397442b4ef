/*
 * A collectable that an actor with PlayerStateBehaviour picks up: Act plays a sound, adds one to
 * progress, publishes that single point on the event manager, starts a save and destroys the
 * object. Zenject fills the dependencies through Init, which must run before Act.
 */
using Managers;
using Models;
using UnityEngine;
using Zenject;

public class AmberObject : MonoBehaviour, IActionable
{
    private AudioManagerFmod audioManager;
    private GlobalEventManager eventManager;

    [Inject]
    private void Init(AudioManagerFmod audioManager, GlobalEventManager eventManager)
    {
        this.audioManager = audioManager;
        this.eventManager = eventManager;
    }

    public void Act(GameObject actor)
    {
        var player = actor.GetComponent<PlayerStateBehaviour>();

        // Other actors leave the object untouched and in the scene.
        if (player == null)
        {
            return;
        }
        
        PlayTakeSound();
        player.GameManager.Progress.Value++;
        eventManager.OnProgressAdded.OnNext(1);
        player.GameManager.SaveAsync(false);
        Destroy(gameObject);
    }

    public virtual void PlayTakeSound()
    {
        audioManager.Play(new FmodAudioData("SFX/ItemTake/Item/ItemTake", transform));
    }

    public class Factory: PlaceholderFactory<AmberObject>
    {
        public override AmberObject Create()
        {
            return base.Create();
        }
    }
}
