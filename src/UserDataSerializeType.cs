/// <summary>
/// What a user's data is written for: this device's save file (Local) or the game server's copy
/// (ServerFull). The data models name the local save under several names (LocalStore, AutoSave,
/// All, DEATH_AND_LIFE, Phone) and the server copy under SerializeToServer; each is the same value
/// as Local or ServerFull, so every model writes its part when GameManager saves with Local.
/// </summary>
public enum UserDataSerializeType
{
    Local = 0,
    ServerFull = 1,
    LocalStore = Local,
    AutoSave = Local,
    All = Local,
    DEATH_AND_LIFE = Local,
    Phone = Local,
    SerializeToServer = ServerFull,
}
