/*
 * One selectable entry in the rune removal list. SetView fills the icon, localized header and
 * description from a blessing, and SetPrice switches between the price and no-money display. The
 * EventSystem's select and deselect callbacks push the stored equipment view into the two
 * subjects.
 */
using Architecture;
using Lean.Localization;
using UI.Windows;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Yaga;

public class RunesRemoverWindowElement : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    [SerializeField] private Image icon;
    [SerializeField] private TMPro.TMP_Text description;
    [SerializeField] private TMPro.TMP_Text header;
    [SerializeField, LeanTranslationName] private string LocalizatonKeyName;
    [SerializeField] private Button button;
    [SerializeField] private GameObject price;
    [SerializeField] private GameObject noMoney;

    public Subject<PlayerEquipmentView> OnSelected = new Subject<PlayerEquipmentView>();
    public Subject<PlayerEquipmentView> OnDeSelected = new Subject<PlayerEquipmentView>();
    private PlayerEquipmentView view;

    public void SetView(BlessingData data)
    {
        view = data.EquipmentView;
        icon.sprite = data.Icon;
        header.text = LocalizationManager.GetText(data.Name);
        
        // The localized template takes the equipment name as its first format argument.
        description.text = string.Format(LocalizationManager.GetText(LocalizatonKeyName), view.Equipment.Name);
    }

    public void SetPrice(bool status)
    {
        // When status is false, the button cannot be clicked and the no-money marker replaces the
        // price.
        button.interactable = status;
        price.SetActive(status);    
        noMoney.SetActive(!status);
    }

    public void OnSelect(BaseEventData eventData)
    {
        OnSelected.OnNext(view);
    }

    public void OnDeselect(BaseEventData eventData)
    {
        OnDeSelected.OnNext(view);
    }
}
