/*
 * Halloween common config has one key, v0, valued zero.
 */
using UnityEngine;

public enum KeyHalloweenActivityCommonConfEnum
{
    v0,   
}
