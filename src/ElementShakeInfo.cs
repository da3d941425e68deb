/*
 * Pairs a shake direction with a time value for one element.
 */
using UnityEngine;

public struct ElementShakeInfo
{
    public Vector2 direction;
    public float time;

    public ElementShakeInfo(Vector2 dir, float ti)
    {
        this.direction = dir;
        this.time = ti;
    }
}
