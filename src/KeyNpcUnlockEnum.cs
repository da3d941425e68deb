/*
 * NPC unlock keys UnlockLevel, UnlockNPC, NPCPoint, valued zero to two.
 */
using UnityEngine;

public enum KeyNpcUnlockEnum
{
    UnlockLevel,   
    UnlockNPC,   
    NPCPoint,   
}
