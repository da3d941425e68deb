using System;

/// <summary>
/// Flag tests on enums of any type.
/// </summary>
public static class EnumerationExtensions
{
    /// <summary>Whether keys and flag share a set bit.</summary>
    public static bool Has<T>(T keys, T flag) where T : struct
    {
        return (Convert.ToInt64(keys) & Convert.ToInt64(flag)) != 0;
    }
}
