/*
 * Save money static keys: firstTargetCount is zero, secondTargetCount is one.
 */
using UnityEngine;

public enum KeySaveMoneyStaticConfEnum
{
    firstTargetCount,   
    secondTargetCount,   
}
