/*
 * Keeps the player's artifacts in two groups. Artifacts with an actionable buff are held one at a
 * time in Actionable and applied at once, and all others go to the base improvement list. Add also
 * records each artifact's resource id among the game manager's found items. Save writes the base
 * list with buff counts set to one and then appends the held actionable artifact. Load resets and
 * rebuilds through Add, so both groups come back. OnActionableUsed fires whenever the held
 * actionable buff reports it was applied.
 */
using UnityEngine;
using System.Linq;
using System;
using Zenject;
using UniRx;
using Models.Memento;
using System.Collections.Generic;
using Custom;
using Managers;
using Architecture;


public class ArtifactManager : ImprovementManager<IArtifact, ArtifactSettings, ArtifactData>
{
    [Inject]
    private void Init(Artifact.Factory artifactFactory, GameManager gameManager)
    {
        this.artifactFactory = artifactFactory;
        this.gameManager = gameManager;
    }

    private Artifact.Factory artifactFactory;
    private GameManager gameManager;

    private readonly CompositeDisposable actionableDisposable = new CompositeDisposable();

    public ReactiveProperty<IArtifact> Actionable { get; } = new ReactiveProperty<IArtifact>();
    public ReactiveProperty<bool> ActionableInProgress = new ReactiveProperty<bool>(false);

    public Subject<IArtifact> OnArtifactUpdated = new Subject<IArtifact>();
    public readonly IObservable<IArtifact> OnActionableUsed;
    private readonly Subject<IArtifact> onActiveArtifactApplyed = new Subject<IArtifact>();

    public ArtifactManager(PlayerStateBehaviour player) : base(player)
    {
        var subject = onActiveArtifactApplyed;
        this.OnActionableUsed = subject.AsObservable();
    }

    public override void Add(IArtifact artifact)
    {
        // The id is recorded only if no found item already carries it, so repeated artifacts add
        // no duplicates.
        if (!gameManager.FoundedItems.Select(x => x.ItemId).Contains(artifact.ResourceId))
            gameManager.FoundedItems.Add(new(artifact.ResourceId));
        if (artifact.Buffs.Any(b => b is IActionableBuff))
        {
            // A new actionable artifact replaces the held one: the old one is cancelled and its
            // subscription dropped, so its buff stops feeding OnActionableUsed.
            Actionable.Value?.Cancel();
            actionableDisposable?.Clear();
            Actionable.Value = artifact;
            // Only the first actionable buff is watched, and each emission sends whatever
            // Actionable holds at that moment.
            artifact.Apply(player);
            ((IActionableBuff)artifact.Buffs.First(x => x is IActionableBuff))
                .OnApplyed
                .Subscribe(_ => onActiveArtifactApplyed.OnNext(Actionable.Value))
                .AddTo(actionableDisposable);
        }
        else
            base.Add(artifact);
    }
    /// <summary>
    /// Only Improvements is searched, so the held actionable artifact is not touched here. Matching
    /// is by ResourceId, and the stored instance, not the argument, is cancelled, removed and
    /// disposed.
    /// </summary>
    public void Remove(IArtifact artifact)
    {
        if (!Contains(artifact))
            return;

        IArtifact a = Get(artifact.ResourceId);
        a.Cancel();
        Improvements.Remove(a);
        a.Dispose();
    }
    public bool Contains(IArtifact artifact)
        => Improvements.FirstOrDefault(i => i.ResourceId == artifact.ResourceId) != null;
    public IArtifact Get(string resourceId)
        => Improvements.FirstOrDefault(i => i.ResourceId == resourceId);
    public override void Load(ArtifactData[] savedData)
    {
        Reset();
        foreach (ArtifactData data in savedData)
        {
            // The saved type name picks the factory: ArtifactPotion data goes through CreatePotion
            // and every other type through Create.
            IArtifact artifact = Type.GetType(data.Type) == typeof(ArtifactPotion)
             ? artifactFactory.CreatePotion(data)
             : artifactFactory.Create(data);

            Add(artifact);
        }
    }

    public override ArtifactData[] Save()
    {
        List<ArtifactData> savedData = base.Save().ToList();

        savedData.ForEach(artifact =>
        {
            // Every buff in the base list's saved data gets count 1. The actionable artifact's
            // data is appended afterwards and keeps its own counts.
            artifact.Buffs.ForEach(buff => buff.Count = 1);
        });

        if (Actionable.Value != null)
            savedData.Add(Actionable.Value.SavableData);

        return savedData.ToArray();
    }
    public override void Reset()
    {
        base.Reset();
        // Cancel comes before Dispose, and the property is then cleared so Save stops writing it.
        Actionable.Value?.Cancel();
        Actionable.Value?.Dispose();
        Actionable.Value = null;
    }

    public override void Dispose()
    {
        actionableDisposable?.Clear();
        base.Dispose();
    }
}
