/*
 * Simple confirm panel. Awake finds its text and buttons by child name. Show activates it with a
 * sound, and Hide plays a confirm or cancel sound and then deactivates it. Clips come from the
 * injected ResourcesManager's UIAudio table.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Zenject;

public class InfoPanel : MonoBehaviour
{
    public Text InfoText;
    public Button OkButton;
    public Button CancelButton;

    private AudioSource audioSource;
    private Managers.ResourcesManager resourcesManager;

    [Inject]
    private void Init(Managers.ResourcesManager resourcesManager)
    {
        this.resourcesManager = resourcesManager;

    }

    private void Awake()
    {
        // The names must match the hierarchy exactly, because a missing child makes Find return
        // null and the GetComponent call then throws.
        InfoText = transform.Find("Info Text").GetComponent<Text>();
        var panelButton = transform.Find("[BUTTONS]");
        OkButton = panelButton.Find("Ok Button").GetComponent<Button>();
        CancelButton = panelButton.Find("Cancel Button").GetComponent<Button>();
        audioSource = GetComponent<AudioSource>();
    }

    void Start()
    {

    }

    public void Show()
    {
        gameObject.SetActive(true);
        audioSource.PlayOneShot(resourcesManager.UIAudio["Page 2"]);
    }

    /// <summary>
    /// The clip plays on the caller's AudioSource rather than the panel's own. isOk picks "Tight
    /// 1", otherwise "Tight 5".
    /// </summary>
    public void Hide(bool isOk, AudioSource audioSource)
    {
        audioSource.PlayOneShot(isOk ? resourcesManager.UIAudio["Tight 1"] : resourcesManager.UIAudio["Tight 5"]);
        gameObject.SetActive(false);
    }
}
