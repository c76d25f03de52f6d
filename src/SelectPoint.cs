/*
 * Replays its alpha tween from transparent to opaque on each ResetToStart call.
 */
using UnityEngine;

public class SelectPoint : MonoBehaviour
{

    public TweenAlpha alpha;
	void Start ()
	{
		
	}

    public void ResetToStart()
    {
        alpha.ResetToBeginning();
        alpha.from = 0f;
        alpha.to = 1f;
        alpha.PlayForward();
    }

}
