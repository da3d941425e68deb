/// <summary>
/// Where the user's data being read comes from: this device's save file (Local) or the game
/// server's copy that replaces it (ServerOverride). The data models name the local save under
/// several names (LoadFromDB, All, DEATH, Normal) and the server copy under DeserializeFromServer;
/// each is the same value as Local or ServerOverride, so every model reads its part back.
/// </summary>
public enum UserDataDeserializeType
{
    Local = 0,
    ServerOverride = 1,
    LoadFromDB = Local,
    All = Local,
    DEATH = Local,
    Normal = Local,
    DeserializeFromServer = ServerOverride,
}
