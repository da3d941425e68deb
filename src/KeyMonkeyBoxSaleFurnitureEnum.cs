/*
 * Monkey box furniture keys ID, Weight, TimeFrom, TimeTo, CanPreview, valued zero to four.
 */
using UnityEngine;

public enum KeyMonkeyBoxSaleFurnitureEnum
{
    ID,   
    Weight,   
    TimeFrom,   
    TimeTo,   
    CanPreview,   
}
