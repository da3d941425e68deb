/*
 * TLD cutscene keys HouseId, Complete, Incomplete, valued zero to two.
 */
using UnityEngine;

public enum KeyTLDActivityCutsceneConfEnum
{
    HouseId,   
    Complete,   
    Incomplete,   
}
