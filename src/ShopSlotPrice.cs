/*
 * Shows a price and colours both price texts white when the price is affordable, or in the
 * bleeding effect's UI colour when it is not.
 */
using TMPro;
using UnityEngine;

public class ShopSlotPrice : MonoBehaviour
{
    [SerializeField] private TMP_Text priceName;
    [SerializeField] private TMP_Text price;

    public void UpdatePrice(string value, bool enough)
    {
        price.text = value;
        price.color = enough ? Color.white : ColorStorage.Effects.Bleeding.Ui;
        priceName.color = enough ? Color.white : ColorStorage.Effects.Bleeding.Ui;
    }
}
