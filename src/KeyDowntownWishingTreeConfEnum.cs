/*
 * Downtown wishing tree keys MaxTaps, TreeVersion, TapsPerRibbon, valued zero to two.
 */
using UnityEngine;

public enum KeyDowntownWishingTreeConfEnum
{
    MaxTaps,   
    TreeVersion,   
    TapsPerRibbon,
}
