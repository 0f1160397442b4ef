/*
 * Plays the cutscene for the current players slot count in Awake, or signals completion at once
 * when that cutscene was already shown or cannot be shown. Both paths fire OnEnd and then
 * EndEvent, and IsWorking tells whether a cutscene was started.
 */
using Architecture;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

public class SlotCountCutsceneStarter : MonoBehaviour
{
    [SerializeField] private UnityEvent StartEvent = new UnityEvent();
    [SerializeField] private UnityEvent EndEvent = new UnityEvent();

    public UniRx.Subject<UniRx.Unit> OnEnd = new UniRx.Subject<UniRx.Unit>();

    private GameManager gameManager;
    private CutsceneManager cutsceneManager;
    public bool IsWorking { get; private set; }

    [Inject]
    private void Init(GameManager gameManager, CutsceneManager cutsceneManager)
    {
        this.gameManager = gameManager;
        this.cutsceneManager = cutsceneManager;
    }

    private void Awake()
    {
        // Missing game data or a slot count of zero returns without raising OnEnd or EndEvent,
        // leaving IsWorking false.
        if (gameManager.GameData.Value == null || gameManager.GameData.Value.PermanentGameData == null)
        {
            return;
        }

        int slotNumber = gameManager.GameData.Value.PermanentGameData.PlayersSlotsCount;

        if (slotNumber == 0)
        {
            return;
        }

        if (!cutsceneManager.SlotCutsceneWasShowed(slotNumber) && cutsceneManager.CanShowSlotCutscene(slotNumber))
        {
            IsWorking = true;
            cutsceneManager.ShowSlotCutscene(slotNumber, StartEvent.Invoke, () => { OnEnd.OnNext(UniRx.Unit.Default); EndEvent.Invoke(); });
        }
        else
        {
            IsWorking = false;
            OnEnd.OnNext(UniRx.Unit.Default);
            EndEvent.Invoke();
        }
    }
}
