/// <summary>
/// Result codes ("ret") of a game server request: 0 is success; -1 (bad sign) and -2 (server
/// fault) come from the server, 1 means no answer (a network error).
/// </summary>
public static class GSCheckRet
{
    public const int Success = 0;
}
