/*
 * Skin config keys: objs is zero, SkinInfoId is one.
 */
using UnityEngine;

public enum KeySkinConfigEnum
{
    objs,   
    SkinInfoId,   
}
