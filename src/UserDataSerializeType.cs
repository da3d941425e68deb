/// <summary>
/// What a user's data is written for; each data model picks the fields that this target keeps.
/// </summary>
public enum UserDataSerializeType
{
    SerializeToServer,
    ServerFull,
    All,
    LocalStore,
    Local,
    AutoSave,
    DEATH_AND_LIFE,
    Phone,
}
