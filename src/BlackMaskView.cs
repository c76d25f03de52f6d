using UnityEngine;

/// <summary>
/// The dim sheet behind an open view. Shown with (alpha, fade time, depth mode), by default
/// (0.55, 0.1, NORMAL): it fades from where it is to that alpha. Each new show starts from clear.
/// </summary>
public class BlackMaskView : UIView
{
    public enum DepthMode
    {
        NORMAL
    }

    public UISprite mask;
    public UIPanel panel;

    private int normalDepth;

    protected override void OnAwake()
    {
        base.OnAwake();
        // The mask goes under the view that asked for it and leaves that view in place.
        keepOnScreenIfOtherUiOpen = true;
        normalDepth = panel.depth;
        mask.alpha = 0f;
    }

    public override void OnShowSetup(params object[] obj)
    {
        float alpha = ParseParams(obj, 0, 0.55f);
        float fadeTime = ParseParams(obj, 1, 0.1f);
        DepthMode depthMode = ParseParams(obj, 2, DepthMode.NORMAL);

        if (depthMode == DepthMode.NORMAL)
        {
            panel.depth = normalDepth;
        }
        iTween.Stop(mask.gameObject);
        TweenCenter.ChangeAlpha(mask, 0f, fadeTime, mask.alpha, alpha, null);
    }

    protected override void OnHideDone()
    {
        base.OnHideDone();
        iTween.Stop(mask.gameObject);
        mask.alpha = 0f;
    }
}
