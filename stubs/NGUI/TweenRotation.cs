// Stand-in for NGUI: TweenRotation.
using UnityEngine;

/// <summary>
/// Turns its object through local Euler angles, each angle moving on its own.
/// </summary>
public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void Sample(float at)
    {
        transform.localRotation = Quaternion.Euler(Mathf.Lerp(from.x, to.x, at), Mathf.Lerp(from.y, to.y, at), Mathf.Lerp(from.z, to.z, at));
    }
}
