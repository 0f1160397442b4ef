/*
 * Shows a demo-end window whose localized text gets a fixed community invite address inserted into
 * its placeholder, with focus on the wishlist button. Its Discord and WishList methods raise
 * subjects, and the presenter turns these into opened external pages, but only while the window is
 * active.
 */
using Architecture;
using Modifiers;
using UI.Windows;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class DemoWindow : Window
{
    [SerializeField] private GameObject WishListButton;
    [SerializeField] private TMPro.TMP_Text Coming;
    [Lean.Localization.LeanTranslationName]
    public string LocalizatonComing;
    public Subject<Unit> OnDiscord = new Subject<Unit>();
    public Subject<Unit> OnWishList = new Subject<Unit>();

    public void Discord()
    {
        OnDiscord.OnNext(Unit.Default);
    }

    public void WishList()
    {
        OnWishList.OnNext(Unit.Default);
    }

    public override void Open()
    {
        base.Open();
        // The fixed address fills placeholder {0} of the localized text named by
        // LocalizatonComing.
        Coming.text = string.Format(LocalizationManager.GetText(LocalizatonComing), "https://community.example/invite");
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(WishListButton);
    }
    public override void Apply()
    {
        // Apply acts only when the focused object has a Button, which it clicks after the base
        // handling.
        if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == null)
        {
            return;
        }
        var button = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
        if (button == null)
        {
            return;
        }
        base.Apply();
        button.onClick.Invoke();
    }
}

public class DemoWindowPresenter : WindowPresenter<DemoWindow>
{
    public DemoWindowPresenter(WindowInputManager windowInput, DemoWindow window, WindowsManager windowsManager) : base(windowInput, window, windowsManager)
    {

        // The activity check drops events raised while the window is hidden.
        window.OnDiscord.Where(_ => window.gameObject.activeInHierarchy).Subscribe(_ =>
        {
            Application.OpenURL("https://community.example/invite");
        }).AddTo(disposable);

        window.OnWishList.Where(_ => window.gameObject.activeInHierarchy).Subscribe(_ =>
        {
            Application.OpenURL("https://store.example/app/game");
        }).AddTo(disposable);
    }
}
