/*
 * Works like the plain blessing element, plus a second description line for perk-changing
 * blessings. SetSettings fills icon, name and description. When the blessing is a
 * ChangePrimaryPerkBlessing or ChangeSecondaryPerkBlessing, it also writes that blessing's new
 * perk description. Selection changes go out through subjects carrying the blessing, and SetPrice
 * toggles between the affordable and unaffordable states.
 */
using TMPro;
using UnityEngine;
using UniRx;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.Elements
{
    public class UIPerkBlessingElement : MonoBehaviour, ISelectHandler, IDeselectHandler
    {
        [SerializeField] private Image icon;
        [SerializeField] private TMP_Text title;
        [SerializeField] private TMP_Text description;
        [SerializeField] private TMP_Text newPerkDescription;
        [SerializeField] private Button button;
        [SerializeField] private GameObject price;
        [SerializeField] private GameObject noMoney;
        
        public Subject<IBlessing> OnSelected = new Subject<IBlessing>();
        public Subject<IBlessing> OnDeSelected = new Subject<IBlessing>();

        private IBlessing blessing;

        public void SetSettings(IBlessing blessing)
        {
            icon.sprite = blessing.GetIcon();
            title.text = blessing.GetBlessingName();
            description.text = blessing.GetDescription();
            this.blessing = blessing;

            // For any other blessing type newPerkDescription is left untouched, so it keeps its
            // scene text or whatever an earlier SetSettings call wrote.
            if (blessing is ChangePrimaryPerkBlessing changePrimaryPerkBlessing)
            {
                newPerkDescription.text = changePrimaryPerkBlessing.GetNewPerkDescription();
            }

            if (blessing is ChangeSecondaryPerkBlessing changeSecondaryPerkBlessing)
            {
                newPerkDescription.text = changeSecondaryPerkBlessing.GetNewPerkDescription();
            }
        }

        public void SetPrice(bool status)
        {
            // price and noMoney are always set to opposite states.
            button.interactable = status;
            price.SetActive(status);
            noMoney.SetActive(!status);
        }

        public void OnSelect(BaseEventData eventData)
        {
            OnSelected.OnNext(blessing);
        }

        public void OnDeselect(BaseEventData eventData)
        {
            OnDeSelected.OnNext(blessing);
        }
    }
}
