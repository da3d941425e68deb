/// <summary>
/// Where the user's data being read comes from; each data model reads only the fields that this source holds.
/// </summary>
public enum UserDataDeserializeType
{
    DeserializeFromServer,
    ServerOverride,
    All,
    Local,
    LoadFromDB,
    DEATH,
    Normal,
}
