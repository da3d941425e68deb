/// <summary>
/// Closeup config keys, obj through cutsceneName, numbered zero to five.
/// </summary>
public enum KeyCloseupEnum
{
    obj,   
    anim,   
    next,   
    obj2,   
    anim2,   
    cutsceneName,   
}
