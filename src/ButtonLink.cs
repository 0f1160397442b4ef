/*
 * On Awake, subscribes to the sibling Button's clicks and opens the address that URLStorage
 * returns for the serialized urlType.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ButtonLink : MonoBehaviour
{
    [SerializeField] URLStorage.URL urlType;

    private Button button;

    private void Awake()
    {
        button = GetComponent<Button>();

        button.OnClickAsObservable().Subscribe(_ =>
        {
            Application.OpenURL(URLStorage.GetURL(urlType));
        });
    }
}
