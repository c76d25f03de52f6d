using System;
using UnityEngine;

/// <summary>
/// Fades a widget between its shown and hidden state, then calls back (the guide's helper icon
/// steps aside while the guide talks and comes back after).
/// </summary>
public class StateChangeAnimatorController : MonoBehaviour
{
    public UIWidget widget;
    public float duration = 0.3f;

    public void ShowAnimator(bool show, Action complete)
    {
        iTween.Stop(widget.gameObject);
        TweenCenter.ChangeAlpha(widget, 0f, duration, widget.alpha, show ? 1f : 0f, (obj) =>
        {
            if (complete != null)
            {
                complete();
            }
        });
    }
}
