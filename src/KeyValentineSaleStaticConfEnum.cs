/*
 * Valentine sale cutscene keys in groups of three by map: start 0–2, Bird1 3–5, end 6–8, Bird2
 * 9–11.
 */
using UnityEngine;

public enum KeyValentineSaleStaticConfEnum
{
    startCutscene_House,   
    startCutscene_Island,   
    startCutscene_Downtown,   
    Bird1Cutscene_House,   
    Bird1Cutscene_Island,   
    Bird1Cutscene_Downtown,   
    endCutscene_House,   
    endCutscene_Island,   
    endCutscene_Downtown,   
    Bird2Cutscene_House,   
    Bird2Cutscene_Island,   
    Bird2Cutscene_Downtown,   
}
