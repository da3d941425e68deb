/*
 * Task config keys, active through NAME, numbered zero to fourteen; appending new keys keeps
 * existing values unchanged.
 */
using UnityEngine;

public enum KeyTaskConfigEnum
{
    active,   
    groupPre,   
    icon,   
    star,   
    buildTime,   
    buildFree,   
    sBuildCSID,   
    eBuildCSID,   
    buildIcon,   
    buildCharactors,   
    localMailWhenFinish,   
    areaId,   
    unLockCharactor,   
    unLockFunFact,   
    NAME,   
}
