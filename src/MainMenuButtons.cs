/*
 * Holds the main menu's button widgets and shows or hides the continue button; the widget property
 * caches this object's UIWidget on first read.
 */
using UnityEngine;

public class MainMenuButtons : MonoBehaviour
{
    private UIWidget _widget;
    [HideInInspector]
    public UIWidget widget
    {
        get
        {
            if (_widget == null)
            {
                _widget = this.GetComponent<UIWidget>();
            }
            return _widget;
        }
    }

    public UIWidget UIW_continueButton;
    public UIWidget UIW_newGameButton;
    public UIWidget UIW_gameSettings;
    public UIWidget UIW_developer;

    public void RefreshContinerBtn(bool b)
    {
        UIW_continueButton.gameObject.SetActive(b);
    }

    void Start()
    {
    }


}
