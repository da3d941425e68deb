/*
 * Game shop IAP keys iapKey, order, special, valued zero to two.
 */
using UnityEngine;

public enum KeyGameShopIAPConfEnum
{
    iapKey,   
    order,   
    special,   
}
