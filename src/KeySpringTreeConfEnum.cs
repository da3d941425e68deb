/*
 * Spring tree keys, TreeType through AwardItems, numbered zero to five.
 */
using UnityEngine;

public enum KeySpringTreeConfEnum
{
    TreeType,   
    GerminantNeedWaterCount,   
    HasBranchNeedWaterCount,   
    LuxuriantNeedWaterCount,   
    LifeTimeDays,   
    AwardItems,   
}
