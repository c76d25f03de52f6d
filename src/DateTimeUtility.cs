using System;

public static class DateTimeUtility
{
    /// <summary>
    /// Now as Unix seconds (UTC), as text, the form the game servers take, e.g. "1700000000".
    /// </summary>
    public static string unifiedTimestamp
    {
        get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(); }
    }
}
