/*
 * Serializable ground-path data: each point prefers its Transform's live position over the stored
 * pos.
 */
using UnityEngine;
using System;

[Serializable]
public class MapTerrestrialPoint
{
    public Vector3 pos;
    public Transform posTrans;
    public bool canIdel;

    public Vector3 GetPos()
    {
        if (posTrans == null) return pos;
        return posTrans.position;
    }
}

[Serializable]
public class MapTerrestrialPath
{
    public Vector3 cameraPos;
    public MapTerrestrialPoint[] points;
}
