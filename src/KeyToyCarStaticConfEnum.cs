/*
 * Toy car cutscene path keys: begin 0–2, lose 3–5, win 6–8, each group ordered House, Island,
 * Downtown.
 */
using UnityEngine;

public enum KeyToyCarStaticConfEnum
{
    beginCutscenePath_House,   
    beginCutscenePath_Island,   
    beginCutscenePath_Downtown,   
    loseCutscenePath_House,   
    loseCutscenePath_Island,   
    loseCutscenePath_Downtown,   
    winCutscenePath_House,   
    winCutscenePath_Island,   
    winCutscenePath_Downtown,   
}
