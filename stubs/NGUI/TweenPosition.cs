// Stand-in for NGUI: TweenPosition.
using UnityEngine;

/// <summary>
/// Moves its object's local position.
/// </summary>
public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void Sample(float at)
    {
        transform.localPosition = new Vector3(Mathf.Lerp(from.x, to.x, at), Mathf.Lerp(from.y, to.y, at), Mathf.Lerp(from.z, to.z, at));
    }
}
