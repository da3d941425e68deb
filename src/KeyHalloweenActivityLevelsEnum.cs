/*
 * Halloween levels config has one key, levels, valued zero.
 */
using UnityEngine;

public enum KeyHalloweenActivityLevelsEnum
{
    levels,   
}
