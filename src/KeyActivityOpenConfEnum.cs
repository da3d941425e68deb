/*
 * Activity open config keys name, priority, conflictGroups, valued zero to two.
 */
using UnityEngine;

public enum KeyActivityOpenConfEnum
{
    name,   
    priority,   
    conflictGroups,   
}
