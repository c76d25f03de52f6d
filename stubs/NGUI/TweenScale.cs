// Stand-in for NGUI: TweenScale.
using UnityEngine;

/// <summary>
/// Scales its object.
/// </summary>
public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void Sample(float at)
    {
        transform.localScale = new Vector3(Mathf.Lerp(from.x, to.x, at), Mathf.Lerp(from.y, to.y, at), Mathf.Lerp(from.z, to.z, at));
    }
}
