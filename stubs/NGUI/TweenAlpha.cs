// Stand-in for NGUI: TweenAlpha.
using UnityEngine;

/// <summary>
/// Fades the alpha of the widget or panel on its object.
/// </summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void Sample(float at)
    {
        UIRect rect = GetComponent<UIRect>();
        if (rect != null)
        {
            rect.alpha = Mathf.Lerp(from, to, at);
        }
    }
}
