// Stand-in for NGUI: UIRect.
using System;
using UnityEngine;

/// <summary>
/// Base of the NGUI rectangles (widgets and panels): an alpha and four anchor points, held as
/// state. Nothing is laid out from the anchors here.
/// </summary>
public class UIRect : MonoBehaviour
{
    public enum AnchorUpdate
    {
        OnEnable,
        OnUpdate,
    }

    [Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public int absolute;
    }

    public AnchorPoint topAnchor = new AnchorPoint();
    public AnchorPoint bottomAnchor = new AnchorPoint();
    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint();

    public AnchorUpdate updateAnchors = AnchorUpdate.OnEnable;

    float rectAlpha = 1f;

    public virtual float alpha
    {
        get { return rectAlpha; }
        set { rectAlpha = value; }
    }

    /// <summary>
    /// Anchors all four sides to the given transform with no offset.
    /// </summary>
    public void SetAnchor(Transform t)
    {
        foreach (AnchorPoint point in new[] { topAnchor, bottomAnchor, leftAnchor, rightAnchor })
        {
            point.target = t;
            point.absolute = 0;
        }
    }
}
