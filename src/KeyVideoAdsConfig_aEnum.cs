/*
 * Video ads config _a has one key, Value, valued zero.
 */
using UnityEngine;

public enum KeyVideoAdsConfig_aEnum
{
    Value,   
}
