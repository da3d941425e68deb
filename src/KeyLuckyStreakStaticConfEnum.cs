/*
 * Lucky streak cutscene keys pair begin and end per map: House 0–1, Island 2–3, Downtown 4–5.
 */
using UnityEngine;

public enum KeyLuckyStreakStaticConfEnum
{
    beginCutscenePath_House,   
    endCutscenePath_House,   
    beginCutscenePath_Island,   
    endCutscenePath_Island,   
    beginCutscenePath_Downtown,   
    endCutscenePath_Downtown,   
}
