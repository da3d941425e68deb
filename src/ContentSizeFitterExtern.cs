/*
 * Extends Unity's ContentSizeFitter with an event raised whenever its RectTransform dimensions
 * change, after the base layout handling runs.
 */
using UnityEngine;
using System;

public class ContentSizeFitterExtern : UnityEngine.UI.ContentSizeFitter
{

    public event System.Action OnRectTransformDimensionsChangeHandler;

    protected override void OnRectTransformDimensionsChange()
    {

        base.OnRectTransformDimensionsChange();
        if (OnRectTransformDimensionsChangeHandler != null)
        {
            OnRectTransformDimensionsChangeHandler();
        }
    }
}
