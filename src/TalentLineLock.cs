/*
 * Exposes the TalentLine assigned to this lock in the inspector.
 */
using UnityEngine;

public class TalentLineLock : MonoBehaviour
{
    public TalentLine Line => line;
    
    [SerializeField]
    private TalentLine line;
}
