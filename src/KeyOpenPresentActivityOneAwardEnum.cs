/*
 * One-award present keys: MinLevel, MaxLevel, then LevelPass_0 and Award_0 at 2–3.
 */
using UnityEngine;

public enum KeyOpenPresentActivityOneAwardEnum
{
    MinLevel,   
    MaxLevel,   
    LevelPass_0,   
    Award_0,   
}
