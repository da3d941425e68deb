using System;
using UnityEngine;

/// <summary>
/// One screen orientation's layout of a transform, as set in the editor: local position, rotation and
/// scale, and for a RectTransform its anchors, pivot and size.
/// </summary>
[Serializable]
public class TransformProperties
{
    public Vector3 localPosition = Vector3.zero;
    public Vector3 localEulerAngles = Vector3.zero;
    public Vector3 localScale = Vector3.one;
    public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
    public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
    public Vector2 pivot = new Vector2(0.5f, 0.5f);
    public Vector2 sizeDelta = new Vector2(100f, 100f);

    public void SetTransformBaseProperties(Transform t)
    {
        RectTransform rt = t as RectTransform;
        if (rt != null)
        {
            rt.anchorMin = anchorMin;
            rt.anchorMax = anchorMax;
            rt.pivot = pivot;
            rt.sizeDelta = sizeDelta;
        }
        t.localPosition = localPosition;
        t.localEulerAngles = localEulerAngles;
        t.localScale = localScale;
    }
}
