/*
 * Island wishing tree keys MaxTaps, TreeVersion, TapsPerRibbon, valued zero to two.
 */
using UnityEngine;

public enum KeyIslandWishingTreeConfEnum
{
    MaxTaps,
    TreeVersion,
    TapsPerRibbon,
}
