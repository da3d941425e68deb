using UnityEngine;

public static class ConsoleProDebug
{
    public static void Clear()
    {
    }

    /// <summary>
    /// Logs a message with the associated filter.
    /// </summary>
    public static void LogToFilter(string inLog, string inFilterName)
    {
        // The line after the newline is a "CPAPI" command that the console reads to route this
        // entry to the named filter. Its quoting must stay exactly as written.
        Debug.Log(inLog + "\nCPAPI:{\"cmd\":\"Filter\" \"name\":\"" + inFilterName + "\"}");
    }

    /// <summary>
    /// Updates the watch.
    /// </summary>
    public static void Watch(string inName, string inValue)
    {
        // The watch is keyed by inName, and the value is carried on the first line of the same log
        // entry.
        Debug.Log(inName + " : " + inValue + "\nCPAPI:{\"cmd\":\"Watch\" \"name\":\"" + inName + "\"}");
    }
}
