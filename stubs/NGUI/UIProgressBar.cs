// Stand-in for NGUI: UIProgressBar.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A value from 0 to 1. A change runs onChange, with current pointing at this bar while it runs.
/// </summary>
public class UIProgressBar : MonoBehaviour
{
    // Kept as a MonoBehaviour: the engine stand-in reads a static field of a component's own type
    // as a singleton's instance, which this is not.
    static MonoBehaviour delivering;

    /// <summary>The bar whose change is being delivered; null at any other time.</summary>
    public static UIProgressBar current
    {
        get { return delivering as UIProgressBar; }
    }

    public List<EventDelegate> onChange = new List<EventDelegate>();

    float barValue = 1f;

    public float value
    {
        get { return barValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (v == barValue)
            {
                return;
            }
            barValue = v;
            MonoBehaviour before = delivering;
            delivering = this;
            try
            {
                EventDelegate.Execute(onChange);
            }
            finally
            {
                delivering = before;
            }
        }
    }
}
