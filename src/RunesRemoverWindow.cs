/*
 * Lists one element per blessing and tracks the selected element's equipment view in ActiveView.
 * SetViews destroys earlier elements before building new ones. Open marks every element as
 * affordable or not from GameManager.Progress and, when affordable, selects the first element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Architecture;
using Cysharp.Threading.Tasks;
using UI.Windows;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using static Yaga;
using Zenject;

public class RunesRemoverWindow : Window
{
    [SerializeField] private Transform elementContainer;
    [SerializeField] private RunesRemoverWindowElement elementPrefab;
    [Inject] private GameManager gameManager;

    private List<RunesRemoverWindowElement> elements = new List<RunesRemoverWindowElement>();

    public PlayerEquipmentView ActiveView { get; private set; }

    public void SetViews(BlessingData[] datas)
    {
        ClearWindow();

        datas.ForEach(x =>
        {
            var item = Instantiate(elementPrefab, elementContainer);
            item.SetView(x);
            elements.Add(item);

            // The subscription lives as long as the window, not the element, and the most recently
            // selected element sets ActiveView.
            item.OnSelected.Subscribe(x =>
            {
                ActiveView = x;
            }).AddTo(this);
        });
    }

    public override void Open()
    {
        base.Open();
        
        var hasMoney = gameManager.Progress.Value > 0;
        elements.ForEach(x=> x.SetPrice(hasMoney));
        
        if (hasMoney) StartCoroutine(Select());
    }
    
    private IEnumerator Select()
    {
        // Selection waits until the end of the frame, so it is set after the rest of this frame's
        // work.
        yield return new WaitForEndOfFrame();
            
        if(elements.Count > 0)
            EventSystem.current.SetSelectedGameObject(elements[0].gameObject);
    }

    private void ClearWindow()
    {
        foreach (var element in elements)
        {
            Destroy(element.gameObject);
        }

        elements.Clear();
    }
}
