using System;
using UnityEngine;

/// <summary>
/// Marks a box that wants the dim overlay under it while it is active: alphaValue is the dim's
/// alpha, BoxOverlayClick runs when the player taps the dim.
/// </summary>
public class UIBoxOverlayInfo : MonoBehaviour
{
    public float alphaValue = 0.39215687f;
    public Action BoxOverlayClick;

    void OnEnable()
    {
        UIBoxOverlay.Register(this);
    }

    void OnDisable()
    {
        UIBoxOverlay.Unregister(this);
    }
}
