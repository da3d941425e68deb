/*
 * Level set config has one key, Value, valued zero.
 */
using UnityEngine;

public enum KeyLevelSetConfEnum
{
    Value,   
}
