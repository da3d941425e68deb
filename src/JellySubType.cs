/// <summary>
/// The kinds of jelly, stored in the element's subType: a Monster jelly (subtype 1) belongs to a
/// colour group (colorGroupId), as the level editor saves it.
/// </summary>
public enum JellySubType
{
    Normal = 0,
    Monster = 1,
}
