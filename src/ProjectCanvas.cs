/*
 * Canvas that outlives scene loads and gives windows a parent transform to sit under.
 */
using UnityEngine;

public class ProjectCanvas : MonoBehaviour
{
    [SerializeField]
    private Transform windowsParent;

    public Transform WindowsParent => windowsParent;

    void Start()
    {
        // DontDestroyOnLoad only applies to root objects, so the canvas is detached from its
        // parent first.
        transform.SetParent(null);
        DontDestroyOnLoad(this);
    }
}
