/*
 * IAP config keys with one id key per store, from iapKey at 0 through awards at 11.
 */
using UnityEngine;

public enum KeyIAPConfEnum
{
    iapKey,   
    AppleStoreIapId,   
    GooglePlayIapId,   
    AmazonIapId,   
    SamsungIapId,   
    originPriceIapKey,   
    type,   
    defaultPrice,   
    PriceLevel,   
    iapTag,   
    icon,   
    awards,   
}
