/*
 * One save-slot entry. It holds a GameData and its slot id, forwards clicks as OnChooseData and
 * selection changes as OnSelectData, and shows either the save time with a continue label or an
 * empty-slot label with a new-game label. The labels are filled in OnEnable, so SetGameData must
 * run before the object is enabled for the text to match it.
 */
using System;
using Architecture;
using Lean.Localization;
using Models.Memento;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public sealed class SaveSlotUI : MonoBehaviour
{
    [SerializeField] private TMPro.TMP_Text saveDate;
    [SerializeField] private TMPro.TMP_Text continueText;
    [SerializeField, LeanTranslationName] private string continueKey;
    [SerializeField, LeanTranslationName] private string newGameKey;
    [SerializeField, LeanTranslationName] private string emptySlotKey;
    
    private GameData gameData;
    private int slotId;

    public Subject<GameData> OnChooseData = new Subject<GameData>();
    public Subject<GameData> OnSelectData = new Subject<GameData>();
    public Button Button { get; private set; }
    public int SlotId => slotId;

    private void Awake()
    {
        Button = GetComponentInChildren<Button>();
        // The click sends whatever gameData holds at that moment, which is null before
        // SetGameData.
        Button.OnClickAsObservable().Subscribe(_ => { OnChooseData.OnNext(gameData); }).AddTo(this);
    }

    public void OnSelect()
    {
        OnSelectData.OnNext(gameData);
    }

    public void OnDeSelect()
    {
        // Deselecting sends null so listeners can clear their preview.
        OnSelectData.OnNext(null);
    }
    
    public void SetGameData(GameData data)
    {
        gameData = data;
        // data must not be null, because its SaveSlot is read here.
        slotId = data.SaveSlot;
    }

    private void OnEnable()
    {
        // A slot counts as played only when it has data and a last player type, and anything else
        // shows the empty-slot texts.
        if (gameData?.PermanentGameData.LastPlayerType != null)
        {
            // TimeStamp is read as Unix milliseconds and shown in local time as day/month/year
            // 24-hour, so 0 shows "01/01/1970 00:00" in a UTC zone.
            var dt = DateTimeOffset.FromUnixTimeMilliseconds(gameData.TimeStamp);
            var zone = TimeZoneInfo.Local;
            var localTime = TimeZoneInfo.ConvertTime(dt, zone);
            var humanTime = localTime.ToString("dd/MM/yyyy HH:mm");
            
            saveDate.text = humanTime;
            continueText.text = LocalizationManager.GetText(continueKey);
        }
        else
        {
            saveDate.text = LocalizationManager.GetText(emptySlotKey);
            continueText.text = LocalizationManager.GetText(newGameKey);
        }
    }
}
