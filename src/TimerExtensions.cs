using System;
using UnityEngine;

/// <summary>
/// Timer calls on a host object, as go.RunTimer(action, time) and go.Stop().
/// </summary>
public static class TimerExtensions
{
    public static Timer RunTimer(this GameObject host, Action action, float time)
    {
        return Timer.RunTimer(host, action, time);
    }

    /// <summary>
    /// Kills every timer of the host.
    /// </summary>
    public static void Stop(this GameObject host)
    {
        Timer.Stop(host);
    }
}
