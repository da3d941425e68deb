/*
 * Spring sale cutscene keys: MapType is zero, StartCutsceneName is one.
 */
using UnityEngine;

public enum KeySpringSaleCutsceneConfEnum
{
    MapType,   
    StartCutsceneName,   
}
