/*
 * Good neighbour IAP keys, iapKey through ComeOutCoins, valued zero to four.
 */
using UnityEngine;

public enum KeyGoodNeighbourIAPConfEnum
{
    iapKey,   
    IntervalTimeStart,   
    IntervalTimeEnd,   
    DurationTime,   
    ComeOutCoins,
}
