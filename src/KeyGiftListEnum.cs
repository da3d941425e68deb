/*
 * Gift list keys index, star, awards, valued zero to two.
 */
using UnityEngine;

public enum KeyGiftListEnum
{
    index,   
    star,   
    awards,   
}
