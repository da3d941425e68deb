/*
 * Nine balloon cutscene path keys, grouped by event and then by House, Island, Downtown, numbered
 * zero to eight.
 */
using UnityEngine;

public enum KeyBalloonActivityStaticConfEnum
{
    beginCutscenePath_House,   
    beginCutscenePath_Island,   
    beginCutscenePath_Downtown,   
    perion2EndCutscenePath_House,   
    perion2EndCutscenePath_Island,   
    perion2EndCutscenePath_Downtown,   
    perion0EndCutscenePath_House,   
    perion0EndCutscenePath_Island,   
    perion0EndCutscenePath_Downtown,   
}
