/// <summary>
/// Why an activity was closed before its time ran out.
/// </summary>
public enum ActivityUnnormalCloseType
{
    Server,
    Conflict,
}
