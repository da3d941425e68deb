/*
 * Holds per-object settings and progress for a curve animation: travel distances, scale values,
 * duration, an elapsed-time counter, and update and end callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class AnimCurveInfo
{
    public float timeCount;
    public float duration;
    public Action<float, float> updateCallBack;
    public Action endCallBack;
    public GameObject curveObj;
    public Vector2 startPos;
    public float distanceX;
    public float distanceY;
    public Vector2 startScale;
    public float scaleX;
    public float scaleY;
    public int rotationZ;
    public string name;
    [Range(0f,1f)]
    public float fadeOutTimePercentage;

    public AnimCurveInfo(GameObject obj,float dX, float dY,float sX,float sY,float durationTime = 1f)
    {
        name = obj.name;
        curveObj = obj;
        duration = durationTime;
        timeCount = 0f;
        endCallBack = null;
        // The start position is read from the object's local position when this is constructed, so
        // later moves of the object don't change it.
        startPos = curveObj.transform.localPosition;
        distanceX = dX;
        distanceY = dY;
        startScale = Vector2.zero;
        scaleX = sX;
        scaleY = sY;
        rotationZ = 0;
    }
}
