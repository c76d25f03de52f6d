using UnityEngine;

/// <summary>
/// The game's log, written onto Debug; a tag goes in front of the message, separated by a tab.
/// </summary>
public static class Watchdog
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }

    public static void Log(string tag, string message)
    {
        Debug.Log(tag + "\t" + message);
    }

    public static void LogWarning(string tag, string message)
    {
        Debug.LogWarning(tag + "\t" + message);
    }

    public static void LogError(string tag, string message)
    {
        Debug.LogError(tag + "\t" + message);
    }
}
