using UnityEngine;

/// <summary>
/// Christmas activity keys, Day through IMist, numbered zero to five.
/// </summary>
public enum KeyChristmasActivityEnum
{
    Day,   
    SkinMansion,   
    SkinIsland,
    MCut,
    ICut,
    IMist,
}
