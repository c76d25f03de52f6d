/*
 * Shows the button when it is given an action, runs that action once on click, then clears it and
 * hides the button again.
 */
using UnityEngine;
using System;

public class EscapeBtn : MonoBehaviour {

    private UISprite sprite;

    private Action action;
    public void SetAction(Action action) {
        this.action = action;
        this.gameObject.SetActive(true);
    }

    public void OnClickEscapeBtn() {
        if (action != null) {
            action();
        }
        HideBtn();
    }

    public void HideBtn() {
        action = null;
        this.gameObject.SetActive(false);
    }

}
