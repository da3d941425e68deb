/*
 * Marks a landing spot for birds: it holds the bird types it accepts, an optional one-bird limit
 * tracked through SetUsedStatus, and random landing positions spread around a center captured in
 * Awake.
 */
using UnityEngine;
using QuabeRex.Actions;
using System;

public class MapBirdPoint : MonoBehaviour
{
    public BirdType[] targetBirdTypes = new BirdType[] { BirdType.GraySparrow, BirdType.BlueSparrow, BirdType.YellowSparrow };

    /// <summary>
    /// Only x and z are read; a zero maxRadius makes the point non-jumpable and every landing exact
    /// at the center.
    /// </summary>
    public Vector3 maxRadius;
    public Vector3 minRadius;

    [Tooltip("是否只有一个鸟可以占用")]
    public bool onlyOneBirdStand;

    private bool _hasBeUsed = false;
    private Vector3 _centerPos;

    public bool HasBeUsed
    {
        get
        {
            return _hasBeUsed;
        }
    }

    public bool CanUse
    {
        get
        {
            // Always true when several birds may stand here; otherwise true only while unused.
            return !onlyOneBirdStand || !HasBeUsed;
        }
    }

    void Awake()
    {
        // Captured once, so moving the point after Awake does not move its landing spots.
        _centerPos = transform.position;
    }

    public Vector3 GetRandomPosition()
    {
        Vector3 pos = _centerPos;

        if (Jumpable())
        {
            // Angle within ±1 radian, so offsets fan about ±57° around +z.
            float radian = UnityEngine.Random.Range(-1.0f, 1.0f);
            float widthDis = UnityEngine.Random.Range(minRadius.x, maxRadius.x);
            float heightDis = UnityEngine.Random.Range(minRadius.z, maxRadius.z);

            pos.x += widthDis * Mathf.Sin(radian);
            pos.z += heightDis * Mathf.Cos(radian);
        }

        return pos;
    }

    public void SetUsedStatus(bool isUsed)
    {
        _hasBeUsed = isUsed;
    }

    public bool Jumpable()
    {
        return maxRadius.sqrMagnitude > 0;
    }
}
