/*
 * Serializable jelly kinds; Normal is zero, so an unset field reads Normal.
 */
using System;

[Serializable]
public enum JellyType
{
    Normal,
    ColorGroup
}
