/// <summary>
/// Beach activity common config has a single key, v0, valued zero.
/// </summary>
public enum KeyBeachActivityCommonConfEnum
{
    v0,   
}
