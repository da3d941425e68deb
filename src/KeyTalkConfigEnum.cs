/*
 * Talk config keys delay, image, obj, actions, points, valued zero to four.
 */
using UnityEngine;

public enum KeyTalkConfigEnum
{
    delay,
    image,
    obj,
    actions,
    points,
}
