/*
 * Moves the UI on to the next panel when the shared navigation Next button is clicked, then hides
 * itself. Awake finds that button by a fixed path four parents up, and Start subscribes to its
 * clicks through the injected UIManager.
 */
using Factories;
using System;
using System.Linq;
using Managers;
using Models;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class BossDefeatedManager : MonoBehaviour
{
    private Button nextButton;
    private AudioSource audioSource;
    private UIManager uiManager;

    [Inject]
    private void Init(UIManager uiManager) {
        this.uiManager = uiManager;
    }

    void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        nextButton = transform.parent.parent.parent.parent.Find("[NAVIGATION]").Find("Next Button").GetComponent<Button>();
    }

    void Start() {
        nextButton.interactable = true;
        // The button is shared with other panels, so the activeSelf filter stops clicks from
        // advancing the index again once this panel has hidden itself.
        nextButton.OnClickAsObservable().Where(_ => gameObject.activeSelf).Subscribe(_ => {
            uiManager.SelectedPanelIndex.Value++;
            gameObject.SetActive(false);
        }).AddTo(this);
    }
}
