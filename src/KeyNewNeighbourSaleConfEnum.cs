/*
 * New neighbour sale keys: openNeedLevel is zero, duration is one.
 */
using UnityEngine;

public enum KeyNewNeighbourSaleConfEnum
{
    openNeedLevel,   
    duration,   
}
