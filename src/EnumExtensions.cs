using System;

/// <summary>
/// Steps through an enum's members in value order, wrapping at both ends.
/// </summary>
public static class EnumExtensions
{
    public static T Next<T>(this T value) where T : struct, Enum
    {
        var values = (T[])Enum.GetValues(typeof(T));
        int index = Array.IndexOf(values, value) + 1;
        return values[index % values.Length];
    }

    public static T Previous<T>(this T value) where T : struct, Enum
    {
        var values = (T[])Enum.GetValues(typeof(T));
        int index = Array.IndexOf(values, value) - 1;
        return values[(index + values.Length) % values.Length];
    }
}
