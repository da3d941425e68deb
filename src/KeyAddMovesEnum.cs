/*
 * Key names for add-moves config, numbered zero to three in order.
 */
using UnityEngine;

public enum KeyAddMovesEnum
{
    Id,   
    Cost,   
    AddMove,   
    AddBooster,   
}
