/*
 * Monkey box weight keys; WeightRatio, at 5, sits between MinTime and MaxTime.
 */
using UnityEngine;

public enum KeyMonkeyBoxSaleWeightEnum
{
    Type,   
    SubType,   
    Count,   
    Weight,   
    MinTime,   
    WeightRatio,   
    MaxTime,   
}
