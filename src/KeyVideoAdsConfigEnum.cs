/*
 * Video ads config has one key, Value, valued zero.
 */
using UnityEngine;

public enum KeyVideoAdsConfigEnum
{
    Value,   
}
