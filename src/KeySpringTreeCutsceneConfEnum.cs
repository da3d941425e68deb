/*
 * Spring tree cutscene keys: MapType, TreeType, then four cutscene paths at 2–5.
 */
using UnityEngine;

public enum KeySpringTreeCutsceneConfEnum
{
    MapType,   
    TreeType,   
    FirstTimePlantCutscenePath,   
    NotFirstTimePlantCutscenePath,   
    FirstTimeGetAwardCutscenePath,   
    NotFirstTimeGetAwardCutscenePath,   
}
