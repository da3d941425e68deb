/// <summary>
/// Three elimination kinds; Invalid equals zero, so it is the default value.
/// </summary>
public enum EliminateType
{
    Invalid,
    Noraml,
    Sideward,
}
