using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's log calls, passed on to Debug; LogToFile also appends the line to MTDebug.log in
/// the save folder.
/// </summary>
public static class MTDebug
{
    public static void Log(object message)
    {
        Debug.Log(message);
    }

    public static void Log(string format, params object[] args)
    {
        Debug.Log(Format(format, args));
    }

    public static void LogWarning(object message)
    {
        Debug.LogWarning(message);
    }

    public static void LogError(object message)
    {
        Debug.LogError(message);
    }

    /// <summary>The colour only tinted the editor console; the text is logged as is.</summary>
    public static void LogError(Color color, object message)
    {
        Debug.LogError(message);
    }

    public static void LogErrorFormat(string format, params object[] args)
    {
        Debug.LogError(Format(format, args));
    }

    public static void LogErrorFormat(Color color, string format, params object[] args)
    {
        Debug.LogError(Format(format, args));
    }

    public static void LogToFile(string format, params object[] args)
    {
        string line = Format(format, args);
        Debug.Log(line);
        File.AppendAllText(Path.Combine(Application.persistentDataPath, "MTDebug.log"),
            DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + line + Environment.NewLine);
    }

    private static string Format(string format, object[] args)
    {
        return args == null || args.Length == 0 ? format : string.Format(format, args);
    }
}
