/*
 * Key names for area config, numbered zero to four in order.
 */
using UnityEngine;

public enum KeyAreaConfigEnum
{
    order,   
    active,   
    finish,   
    charactorInfo,
    mapType,
}
