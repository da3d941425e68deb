/*
 * Object name config has one key, active, valued zero.
 */
using UnityEngine;

public enum KeyObjectNameConfigEnum
{
    active,   
}
