/*
 * Starts a cutscene by its ID, either from Awake when isAuto is set or whenever StartVideo is
 * called. It gets its audio, fade and cutscene services through Zenject's Init. StartVideo uses
 * all three, so the automatic start in Awake depends on Init having run first. StartVideo fades
 * out, stops all music and then hands the ID, the start and end event invokers and the save flag
 * to the cutscene manager.
 */
using FMOD.Studio;
using Managers;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

public class CutsceneStarter : MonoBehaviour
{
    private static string[] videoID => StoryKeyStorage.VideoIDs;
    
    [SerializeField]
    private string CutsceneID = "OpenerVideo";
    
    [SerializeField]
    private bool isAuto = true;
    
    [SerializeField]
    private bool needSave = true;
    
    public UnityEvent OnCutsceneStart = new();
    public UnityEvent OnCutsceneEnd = new();

    private AudioManagerFmod audioManager;
    private Custom.TransitionsFade transitionsFade;
    private CutsceneManager cutsceneManager;

    private EventInstance environmentSound;
    
    [Inject]
    private void Init(AudioManagerFmod audioManager, Custom.TransitionsFade transitionsFade, CutsceneManager cutsceneManager)
    {
        this.audioManager = audioManager;
        this.transitionsFade = transitionsFade;
        this.cutsceneManager = cutsceneManager;
        
        transitionsFade.FastFade(1f);
    }

    private void Awake()
    {
        if (isAuto)
        {
            StartVideo();
        }
    }
    
    public void StartVideo()
    {
        transitionsFade.FadeOut();
        
        Debug.Log(cutsceneManager.CutsceneWasShowed(CutsceneID));
        audioManager.StopAllMusic(false);
        // The UnityEvents' Invoke methods are passed as callbacks, so every listener on
        // OnCutsceneStart and OnCutsceneEnd runs when the manager calls them; needSave is
        // forwarded unchanged.
        cutsceneManager.ShowCutscene(CutsceneID,
            OnCutsceneStart.Invoke,
            OnCutsceneEnd.Invoke, 
            needSave);
    }
}
