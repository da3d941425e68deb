/*
 * Spring tree mask object keys: MapType is zero, MaskObjs is one.
 */
using UnityEngine;

public enum KeySpringTreeMaskObjConfEnum
{
    MapType,   
    MaskObjs,   
}
