/*
 * Passes presses on to a handler set through SetButton and does nothing while none is set; when
 * disabled, it greys the label and sprite to half brightness.
 */
using UnityEngine;

public class CommonButton : MonoBehaviour {
    public UILabel txt;
    public UISprite spr;
    public PlayAudio playAudio;
    public interface ICommonButtonHandler {
        void OnPressButton();
    }

    private ICommonButtonHandler handler;

    public void SetButton(ICommonButtonHandler a_handler) {
        handler = a_handler;
    }

    public void SetEnable(bool b) {
        Color c = b ? Color.white : new Color(0.5f, 0.5f, 0.5f, 1f);
        txt.color = c;
        spr.color = c;
    }

    public void OnPressButton() {
        if (handler != null)
            handler.OnPressButton();
    }

    public string GetSprName() {
        // Returns a fixed sprite name whatever the button's state.
        return "UI_Button_Green_Small";
    }
}
