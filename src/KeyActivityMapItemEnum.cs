/*
 * Key names for activity map items, valued zero to two in order.
 */
using UnityEngine;

public enum KeyActivityMapItemEnum
{
    name,   
    mapItemPath,   
    mapItemName,   
}
