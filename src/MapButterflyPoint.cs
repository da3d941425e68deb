/*
 * Gives butterflies a random landing spot within radius of this point's live position, spread in a
 * ±1 radian fan around +z.
 */
using QuabeRex.Actions;
using System;
using UnityEngine;
public class MapButterflyPoint : MonoBehaviour
{
    public float radius = 0.3f;

    public Vector3 GetRandomPosition()
    {
        Vector3 pos = transform.position;
        if (radius > 0)
        {
            float radian = UnityEngine.Random.Range(-1.0f, 1.0f);
            float dis = UnityEngine.Random.Range(0.0f, radius);

            pos.x += dis * Mathf.Sin(radian);
            pos.z += dis * Mathf.Cos(radian);
        }

        return pos;
    }
}
