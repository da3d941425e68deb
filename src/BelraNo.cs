/// <summary>Error log of the game's framework code: the same log as MTDebug.</summary>
public static class BelraNo
{
    public static void LogError(object message)
    {
        MTDebug.LogError(message);
    }

    public static void LogErrorFormat(string format, params object[] args)
    {
        MTDebug.LogErrorFormat(format, args);
    }
}
