/*
 * Icecream static keys: cameraMoveCutscene is zero, then begin, mid, end and complete cutscene
 * paths for House, Island and Downtown, numbered one to twelve.
 */
using UnityEngine;

public enum KeyIcecreamStaticConfEnum
{
    cameraMoveCutscene,   
    beginCutscenePath_House,
    beginCutscenePath_Island,
    beginCutscenePath_Downtown,
    midCutscenePath_House,
    midCutscenePath_Island,
    midCutscenePath_Downtown,
    endCutscenePath_House,
    endCutscenePath_Island,
    endCutscenePath_Downtown,
    completeCutscenePath_House,
    completeCutscenePath_Island,
    completeCutscenePath_Downtown,
}
