/*
 * Event config keys conditions, unLockCharactor, unLockFunFact, valued zero to two.
 */
using UnityEngine;

public enum KeyEventConfigEnum
{
    conditions,   
    unLockCharactor,   
    unLockFunFact,   
}
