/*
 * Toggles a map info object instantly, or, when animated and already active, plays the child
 * animator's Unlock state.
 */
using UnityEngine;

public class InfoObjectMap : MonoBehaviour
{
    private Animator animator;
    private void Awake()
    {
        animator = GetComponentInChildren<Animator>();
    }

    public void SetVisibility(bool isVisible, bool animated)
    {
        if (!animated)
        {
            gameObject.SetActive(isVisible);
            return;
        }
        if (gameObject.activeSelf)
        {
            animator.Play(Animator.StringToHash("Unlock"));
        }
    }
}
