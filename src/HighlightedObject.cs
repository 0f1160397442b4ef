/*
 * A TriggeredObject whose Show and Hide have empty bodies, so it only raises trigger events, plus
 * a list of sprite renderers.
 */
using System.Collections.Generic;
using Extensions;
using Managers;
using TypeReferences;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

public class HighlightedObject : TriggeredObject
{
    private ResourcesManager resourcesManager;

    [Inject]
    private void Init(ResourcesManager resourcesManager)
    {
        this.resourcesManager = resourcesManager;
    }

    protected override void Awake()
    {
        base.Awake();
        
        // Renderers assigned in the Inspector take priority; otherwise the first SpriteRenderer on
        // this object or its children is added.
        if (SpriteRenderers.Count > 0)
        {
            return;
        }
        
        SpriteRenderers.Add(GetComponentInChildren<SpriteRenderer>());
    }

    protected void Start()
    {
    
    }

    public List<SpriteRenderer> SpriteRenderers = new List<SpriteRenderer>();

    public override void Show()
    {
    }

    public override void Hide()
    {
    }
}
