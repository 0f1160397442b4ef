/// <summary>
/// Outcome record of a hit, with flags for whether it interacted, dealt damage, was dodged, was
/// critical or killed, the amount dealt, and a reference to the DamageData it refers to.
/// </summary>
public class DamageResponseData
{
    public bool IsInteracted;
    public bool IsDamaged;
    public bool IsDodged;
    public bool IsCritical;
    public bool IsKilled;
    public float DamageAmount;
    public DamageData RawData;

    public DamageResponseData(bool isInteracted, bool isDamaged, bool isDodged, bool isCritical, bool isKilled, float damageAmount, DamageData rawData)
    {
        IsInteracted = isInteracted;
        IsDamaged = isDamaged;
        IsDodged = isDodged;
        IsCritical = isCritical;
        IsKilled = isKilled;
        DamageAmount = damageAmount;
        RawData = rawData;
    }
}
