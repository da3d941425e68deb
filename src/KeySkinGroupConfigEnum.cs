/*
 * Skin group keys skinIds, index, mutex, valued zero to two.
 */
using UnityEngine;

public enum KeySkinGroupConfigEnum
{
    skinIds,   
    index,   
    mutex,   
}
