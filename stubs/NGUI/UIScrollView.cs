// Stand-in for NGUI: UIScrollView.
using UnityEngine;

/// <summary>
/// A scrollable panel: the scroll position is its panel's clip offset and its scroll bar's value.
/// </summary>
public class UIScrollView : MonoBehaviour
{
    public UIProgressBar verticalScrollBar;

    /// <summary>
    /// Scrolls back to the start.
    /// </summary>
    public void ResetPosition()
    {
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            panel.clipOffset = Vector2.zero;
        }
        if (verticalScrollBar != null)
        {
            verticalScrollBar.value = 0f;
        }
    }
}
