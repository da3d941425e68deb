/// <summary>
/// The element's subType when its type gives it no kind of its own (a whole mushroom: a subType
/// above it makes a little one).
/// </summary>
public enum ElementSubType
{
    DEFAULT = 0,
}
