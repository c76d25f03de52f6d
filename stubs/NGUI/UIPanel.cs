// Stand-in for NGUI: UIPanel.
using UnityEngine;

/// <summary>
/// A panel that draws the widgets under it: its own alpha, depth and clipping offset, held as
/// state.
/// </summary>
public class UIPanel : UIRect
{
    public int depth;
    public Vector2 clipOffset = Vector2.zero;
}
