/*
 * Two-award present keys share the one-award order, adding LevelPass_1 and Award_1 at 4–5.
 */
using UnityEngine;

public enum KeyOpenPresentActivityTwoAwardEnum
{
    MinLevel,   
    MaxLevel,   
    LevelPass_0,   
    Award_0,   
    LevelPass_1,   
    Award_1,   
}
