/*
 * Juicer begin cutscene paths are zero to two and end paths three to five, one per map.
 */
using UnityEngine;

public enum KeyJuicerStaticConfEnum
{
    beginCutscenePath_House,   
    beginCutscenePath_Island,   
    beginCutscenePath_Downtown,   
    endCutscenePath_House,   
    endCutscenePath_Island,   
    endCutscenePath_Downtown,   
}
