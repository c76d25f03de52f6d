// Stand-in for NGUI: UIWidget.
using UnityEngine;

/// <summary>
/// A drawn rectangle: colour (its alpha is the widget's alpha), depth, size and pivot, held as
/// state.
/// </summary>
public class UIWidget : UIRect
{
    public enum Pivot
    {
        TopLeft,
        TopRight,
        Center,
    }

    public Color color = Color.white;
    public int depth;
    public int width = 100;
    public int height = 100;
    public Pivot pivot = Pivot.Center;

    public override float alpha
    {
        get { return color.a; }
        set
        {
            Color c = color;
            c.a = value;
            color = c;
        }
    }

    public Vector2 localSize
    {
        get { return new Vector2(width, height); }
    }

    public void SetDimensions(int w, int h)
    {
        width = w;
        height = h;
    }

    /// <summary>
    /// Would size the widget to its art; there is no art here, so the size stays as it is.
    /// </summary>
    public virtual void MakePixelPerfect()
    {
    }
}
