/*
 * Switches the visible main-menu sub page by fading container alpha with iTween. ShowSubView hides
 * the current page at once and fades the target in. Only when that fade completes does it record
 * the new page and clear the ableToTween lock, so clicks during a fade are ignored. resetToInit
 * zeroes both pages without a tween.
 */
using UnityEngine;

public class MainMenuSubViewController : MonoBehaviour
{
    public enum Enum_SubView { None, ContinuePage, GameSettingPage, DeveloperPage }

    public Transform T_subViewParent;
    public MainMenuSubView continuePage;
    public MainMenuSubView gameSettingPage;
    public MainMenuSubView developerPage;
    public Enum_SubView Enum_currentView = Enum_SubView.None;
    public float fadeInOutTime = 0.2f;

    /// <summary>
    /// False while a ShowSubView fade is running; resetToInit does not reset it.
    /// </summary>
    public bool ableToTween = true;

    public void OnClickFadeOutCurrentSubView()
    {
        MainMenuSubView currentView = GetSubView(Enum_currentView);
        if (currentView != null)
        {
            // The fade-out always takes 0.3 s and does not use fadeInOutTime; the state becomes
            // None right away, before the tween ends.
            AudioManager.PlaySFX("UI_close");
            TweenTool.ITweenValueTo(currentView.UIW_container.gameObject,
                "OnClickFadeOutCurrentSubView" + gameObject.GetInstanceID(),
                1f, 0f, 0.3f, 0, iTween.LoopType.none, iTween.EaseType.linear,
                (alpha) => { currentView.UIW_container.alpha = (float)alpha; },
                (end) => { });
        }

        Enum_currentView = Enum_SubView.None;
    }

    private MainMenuSubView GetSubView(Enum_SubView Enum_subView)
    {
        // Only the settings and developer pages are mapped; None and ContinuePage resolve to null,
        // so they have nothing to fade.
        if (Enum_subView == Enum_SubView.GameSettingPage)
        {
            return gameSettingPage;
        }
        else if (Enum_subView == Enum_SubView.DeveloperPage)
        {
            return developerPage;
        }
        else
        {
            return null;
        }
    }

    public void resetToInit()
    {
        Enum_currentView = Enum_SubView.None;
        gameSettingPage.UIW_container.alpha = 0;
        developerPage.UIW_container.alpha = 0;
    }

    public void ShowSubView(Enum_SubView Enum_targetSubView)
    {
        // Asking for the page already shown does nothing. For example, going from None to
        // GameSettingPage, the hide step finds no view and the fade-in starts at once.
        if (ableToTween && Enum_currentView != Enum_targetSubView)
        {
            ableToTween = false;
            HideCurrentSubView(() =>
            {
                ShowTargetSubView(Enum_targetSubView, () =>
                {
                    Enum_currentView = Enum_targetSubView;
                    ableToTween = true;
                });
            });
        }
    }

    private void HideCurrentSubView(System.Action onComplete)
    {
        MainMenuSubView currentView = GetSubView(Enum_currentView);
        if (currentView)
        {
            currentView.UIW_container.alpha = 0;
            onComplete();
        }
        else
        {
            // With no current page, the continuation runs at once, synchronously.
            onComplete();
        }
    }

    private void ShowTargetSubView(Enum_SubView Enum_targetSubView, System.Action onComplete)
    {
        MainMenuSubView targetView = GetSubView(Enum_targetSubView);
        if (targetView)
        {
            // A fade-out of the same page still running would otherwise end at 0 after this fade-in.
            iTween.Stop(targetView.UIW_container.gameObject);
            TweenTool.ITweenValueTo(targetView.UIW_container.gameObject,
                "ShowButton" + targetView.UIW_container.gameObject.GetInstanceID(),
                0f, 1f, fadeInOutTime, 0, iTween.LoopType.none, iTween.EaseType.linear,
                (alpha) => { targetView.UIW_container.alpha = (float)alpha; },
                (end) => { onComplete(); });
        }
        else
        {
            // A target with no view, such as None, completes at once, so the state updates and the
            // lock clears without a tween.
            onComplete();
        }
    }

    void Start()
    {
    }

    void Update()
    {
    }
}
