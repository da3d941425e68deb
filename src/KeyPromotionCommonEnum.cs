/*
 * Promotion common keys SaleName, NO, Control, Icon_order, valued zero to three.
 */
using UnityEngine;

public enum KeyPromotionCommonEnum
{
    SaleName,
    NO,
    Control,
    Icon_order,
}
