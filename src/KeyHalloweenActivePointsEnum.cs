/*
 * Halloween active point keys period, progress, ActivePoint, valued zero to two.
 */
using UnityEngine;

public enum KeyHalloweenActivePointsEnum
{
    period,   
    progress,   
    ActivePoint,   
}
