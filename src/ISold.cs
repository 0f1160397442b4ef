// Something a shop slot sells: it shows the slot's price tag.
public interface ISold
{
    /// <summary>
    /// Gives the item the slot's price tag to show its price on.
    /// </summary>
    void SetPrise(ShopSlotPrice slotPrice);
}
