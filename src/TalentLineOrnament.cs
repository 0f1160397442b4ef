/*
 * Keeps exactly one ornament active for a talent line's position, chosen by Side.
 */
using UnityEngine;

public class TalentLineOrnament : MonoBehaviour
{
    public enum Side
    {
        First,
        Midle,
        Last
    }

    [SerializeField]
    private GameObject[] ornaments;

    private void Awake()
    {
        // All ornaments start hidden until SetSide picks one.
        ornaments.ForEach(x => x.SetActive(false));
    }

    public void SetSide(Side side)
    {
        ornaments.ForEach(x => x.SetActive(false));
        // ornaments needs an entry for each Side value, in enum order.
        ornaments[(int)side].SetActive(true);
    }
}
