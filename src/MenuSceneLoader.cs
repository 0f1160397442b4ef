/*
 * Shows the assigned load-game panel by activating its GameObject when OpenMenuLoadPanel is
 * called. Nothing here hides it.
 */
using UnityEngine;

public class MenuSceneLoader : MonoBehaviour
{
    #region SerializeFields

    [SerializeField] private MenuLoadGamePanel menuLoadGamePanel;

    #endregion



    #region PublicMethods

    public void OpenMenuLoadPanel()
    {
        menuLoadGamePanel.gameObject.SetActive(true);
    }

    #endregion
}
