/*
 * Fills a container with one UI element per blessing. Primary or secondary perk-change blessings
 * get the perk element prefab, and all other blessings get the plain prefab. Each element's
 * selection writes ActiveBlessing, so it holds the most recently selected blessing. Opening the
 * window sets every element's price state from whether GameManager progress is above zero, and
 * only in that case moves input focus to an element once the frame ends. SetBlessings should run
 * before Open, since Open works on the elements already built.
 */
using Architecture;
using System;
using System.Collections;
using System.Collections.Generic;
using UI.Elements;
using UI.Windows;
using UniRx;
using UnityEngine;
using Zenject;

public class ChooseBlessingWindow : Window
{
    [SerializeField] private Transform blessingsContainer;
    [SerializeField] private UIBlessingElement blessingElement;
    [SerializeField] private UIPerkBlessingElement perkBlessingElement;
    public Subject<UIBlessingElement> OnApplyed = new Subject<UIBlessingElement>();

    private IDisposable disposable;
    private List<UIBlessingElement> blessingElements = new List<UIBlessingElement>();

    private List<UIPerkBlessingElement> perkBlessingElements = new List<UIPerkBlessingElement>();

    private IInstantiator instantiator;
    private GameManager gameManager;

    public IBlessing ActiveBlessing { get; private set; }

    [Inject]
    private void Init(IInstantiator instantiator, GameManager gameManager)
    {
        this.instantiator = instantiator;
        this.gameManager = gameManager;
    }

    public void SetBlessings(IBlessing[] blessings)
    {
        // Destroys elements from any earlier call, so repeated calls replace the list instead of
        // appending to it.
        ClearWindow();

        blessings.ForEach(blessing =>
        {
            if(blessing is ChangePrimaryPerkBlessing || blessing is ChangeSecondaryPerkBlessing)
            {
                var element = instantiator.InstantiatePrefabForComponent<UIPerkBlessingElement>(perkBlessingElement, blessingsContainer);
                element.SetSettings(blessing);

                perkBlessingElements.Add(element);

                // The subscription is tied to the window's lifetime, not the element's.
                element.OnSelected.Subscribe(x => ActiveBlessing = x).AddTo(this);
            }
            else
            {
                var element = instantiator.InstantiatePrefabForComponent<UIBlessingElement>(blessingElement, blessingsContainer);
                element.SetSettings(blessing);

                blessingElements.Add(element);

                element.OnSelected.Subscribe(x =>
                {
                    ActiveBlessing = x;
                }).AddTo(this);
            }
        });
    }

    public override void Open()
    {
        base.Open();

        // Progress of zero or below gives false, which every element receives through SetPrice,
        // and the focus step is skipped.
        var hasMoney = gameManager.Progress.Value > 0;

        blessingElements.ForEach(x => x.SetPrice(hasMoney));
        perkBlessingElements.ForEach(x => x.SetPrice(hasMoney));
        if(hasMoney)
            StartCoroutine(Select());
    }

    private IEnumerator Select()
    {
        // Defers selection to the end of the frame in which the window opened.
        yield return new WaitForEndOfFrame();

        if (blessingElements.Count > 0)
        {
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(blessingElements[0].gameObject);
        }

        // Runs after the plain-element branch, so when both lists are non-empty the first perk
        // element ends up selected.
        if(perkBlessingElements.Count > 0)
        {
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(perkBlessingElements[0].gameObject);
        }
    }

    private void ClearWindow()
    {
        foreach (var elemet in blessingElements)
        {
            Destroy(elemet.gameObject);
        }
        blessingElements.Clear();

        foreach (var elemet in perkBlessingElements)
        {
            Destroy(elemet.gameObject);
        }
        perkBlessingElements.Clear();
    }
}
