/*
 * Confirms deletion of one save slot. Opening the window focuses the cancel button and shows a
 * localized description with that slot's save time. The delete and cancel buttons feed OnDelete
 * and OnBack. Delete removes the slot's game data through SaveManager, using the id stored by
 * SetData.
 */
using Architecture;
using UI.Windows;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using UniRx;
using Lean.Localization;
using TMPro;
using UnityEngine.EventSystems;

public class DeleteSaveWindow : Window
{
    [SerializeField] private Button deleteButton;
    [SerializeField] private Button cancelButton;
    [SerializeField] private TMP_Text description;
    [SerializeField, LeanTranslationName] private string descriptionKey;

    [Inject] private SaveManager saveManager;

    private int slotId;

    public Subject<Unit> OnDelete = new Subject<Unit>();
    public Subject<Unit> OnBack = new Subject<Unit>();

    public override void Awake()
    {
        base.Awake();

        deleteButton.OnClickAsObservable().Subscribe(OnDelete).AddTo(this);
        cancelButton.OnClickAsObservable().Subscribe(OnBack).AddTo(this);
    }

    public override void Open()
    {
        base.Open();
        EventSystem.current.SetSelectedGameObject(cancelButton.gameObject);

        // Treats TimeStamp as Unix milliseconds in UTC; for example, 0 becomes "01/01/1970 00:00".
        // The result fills placeholder {0} of the localized description.
        string time = System.DateTimeOffset.FromUnixTimeMilliseconds(saveManager.LoadData().saveData.GameData[slotId].TimeStamp).DateTime.ToString("dd/MM/yyyy HH:mm");

        description.text = string.Format(LocalizationManager.GetText(descriptionKey), time);
    }

    public void SetData(int slotId)
    {
        this.slotId = slotId;
    }

    public void Delete()
    {
        saveManager.DeleteGameData(slotId);
    }

    public override void Apply()
    {
        // Apply does nothing unless the focused object carries a Button; otherwise it runs the
        // base handling and then clicks that button.
        if (EventSystem.current.currentSelectedGameObject == null)
        {
            return;
        }
        var button = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
        if (button == null)
        {
            return;
        }
        base.Apply();
        button.onClick.Invoke();
    }
}
