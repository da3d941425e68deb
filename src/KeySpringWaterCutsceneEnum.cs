/*
 * Spring water cutscene keys MapType, CutsceneLength, CutscenePath, valued zero to two.
 */
using UnityEngine;

public enum KeySpringWaterCutsceneEnum
{
    MapType,   
    CutsceneLength,   
    CutscenePath,   
}
