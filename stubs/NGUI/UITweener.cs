// Stand-in for NGUI: UITweener.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the tweens: while enabled it moves its factor from 0 to 1 (or back) over duration
/// seconds of the engine's time, after delay seconds, and shows each step through Sample. A Once
/// tween that reaches its end turns itself off and then runs onFinished.
/// </summary>
public class UITweener : MonoBehaviour
{
    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    public Style style = Style.Once;
    public float duration = 1f;
    public float delay;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float factor;
    // +1 plays towards "to", -1 back towards "from".
    float direction = 1f;
    bool started;
    float delayLeft;

    /// <summary>
    /// Shows the tween at the given point: 0 is "from", 1 is "to". Each kind of tween says what it
    /// changes.
    /// </summary>
    protected virtual void Sample(float at)
    {
    }

    public void PlayForward()
    {
        Play(1f);
    }

    public void PlayReverse()
    {
        Play(-1f);
    }

    void Play(float towards)
    {
        direction = towards;
        if (!enabled)
        {
            enabled = true;
            started = false;
        }
    }

    /// <summary>
    /// Goes back to the start of the current direction and shows it; the delay counts again.
    /// </summary>
    public void ResetToBeginning()
    {
        started = false;
        factor = direction < 0f ? 1f : 0f;
        Sample(factor);
    }

    public void AddOnFinished(EventDelegate del)
    {
        if (!onFinished.Contains(del))
        {
            onFinished.Add(del);
        }
    }

    protected void Update()
    {
        float step = Time.deltaTime;
        if (!started)
        {
            started = true;
            delayLeft = delay;
        }
        if (delayLeft > 0f)
        {
            delayLeft -= step;
            if (delayLeft > 0f)
            {
                return;
            }
            // The part of this frame after the delay ran out still moves the tween.
            step = -delayLeft;
        }

        factor += duration > 0f ? direction * step / duration : direction;

        if (style == Style.Loop)
        {
            if (factor > 1f || factor < 0f)
            {
                factor -= (float)System.Math.Floor(factor);
            }
        }
        else if (style == Style.PingPong)
        {
            if (factor > 1f)
            {
                factor = 1f - (factor - (float)System.Math.Floor(factor));
                direction = -direction;
            }
            else if (factor < 0f)
            {
                factor = -factor;
                factor -= (float)System.Math.Floor(factor);
                direction = -direction;
            }
        }

        if (style == Style.Once && (factor >= 1f && direction > 0f || factor <= 0f && direction < 0f))
        {
            factor = Mathf.Clamp01(factor);
            Sample(factor);
            enabled = false;
            EventDelegate.Execute(onFinished);
            return;
        }
        Sample(factor);
    }
}
