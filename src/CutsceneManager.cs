/*
 * Decides whether a cutscene should play and keeps the list of ids already shown, which Save and
 * Load pass to and from persistence. ShowCutscene and ShowSlotCutscene spawn a Cutscene from the
 * pool with data from CutscenesStorage and start it. An id already in the list skips playback and
 * only invokes the end callback. Slot cutscenes are looked up by slot count instead of by id.
 */
using Custom;
using UniRx;
using System;
using System.Collections.Generic;
using Architecture;
using Modifiers;
using System.Linq;
using Zenject;

public class CutsceneManager : IDisposable
{
    private CutscenesStorage cutscenesStorage;
    private Cutscene.Pool cutscenePool;
    private Cutscene cutscene;

    /// <summary>
    /// Ids are appended without a duplicate check. Save returns this same list instance, and Load
    /// replaces it with the one given.
    /// </summary>
    private List<string> ShovedCutscenes = new List<string>();

    public Subject<string> onShowCutscene = new Subject<string>();

    public CutsceneManager(CutscenesStorage cutscenesStorage, Cutscene.Pool cutscenePool)
    {
        this.cutscenesStorage = cutscenesStorage;
        this.cutscenePool = cutscenePool;
    }

    /// <summary>
    /// When needSave is false the id is never recorded, so the cutscene plays again on later calls.
    /// onShowCutscene fires before spawning, and only on this path, not for slot cutscenes.
    /// </summary>
    public void ShowCutscene(string id, Action onStart = null, Action onEnd = null, bool needSave = true)
    {
        if (CutsceneWasShowed(id))
        {
            onEnd?.Invoke();
            return;
        }

        onShowCutscene.OnNext(id);
        cutscene = cutscenePool.Spawn(cutscenesStorage.GetData(id));
        cutscene.Play(onStart, onEnd);
        if (needSave)
        {
            ShovedCutscenes.Add(id);
        }
    }

    /// <summary>
    /// Takes the first entry whose SlotCount equals count, and always records its id once it has
    /// been shown.
    /// </summary>
    public void ShowSlotCutscene(int count, Action onStart = null, Action onEnd = null)
    {
        var data = cutscenesStorage.SlotCutsceneDatas.FirstOrDefault(x => x.SlotCount == count);
        if (CutsceneWasShowed(data.Data.ID))
        {
            onEnd?.Invoke();
            return;
        }

        cutscene = cutscenePool.Spawn(data.Data);
        cutscene.Play(onStart, onEnd);
        ShovedCutscenes.Add(data.Data.ID);
    }

    public bool CutsceneWasShowed(string id) => ShovedCutscenes.Contains(id);
    /// <summary>
    /// Returns false when no entry matches count, rather than looking up an id.
    /// </summary>
    public bool SlotCutsceneWasShowed(int count)
    {
        var data = cutscenesStorage.SlotCutsceneDatas.FirstOrDefault(x => x.SlotCount == count);
        if (data == null)
        {
            return false;
        }
        return ShovedCutscenes.Contains(data.Data.ID);
    }
    public bool CanShowSlotCutscene(int count) => cutscenesStorage.SlotCutsceneDatas.FirstOrDefault(x => x.SlotCount == count) != null;

    public List<string> Save() => ShovedCutscenes;

    public void Load(List<string> shovedCutscenes)
    {
        ShovedCutscenes = shovedCutscenes;
    }

    public void Dispose()
    {
    }
}
