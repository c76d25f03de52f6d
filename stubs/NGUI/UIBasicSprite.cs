// Stand-in for NGUI: UIBasicSprite.
using UnityEngine;

/// <summary>
/// Common base of the sprite widgets: the filled share of the sprite, from 0 to 1.
/// </summary>
public class UIBasicSprite : UIWidget
{
    float fill = 1f;

    public float fillAmount
    {
        get { return fill; }
        set { fill = Mathf.Clamp01(value); }
    }
}
