using System;
using UnityEngine;

/// <summary>
/// An object that a tutorial step points at: TutorManager calls Begin when the step shows and End
/// when it is done, and the object's owners hear of both.
/// </summary>
public class TutorialedObj : MonoBehaviour
{
    public event Action onBegin;
    public event Action onEnd;

    public virtual void Begin()
    {
        if (onBegin != null)
        {
            onBegin();
        }
    }

    public virtual void End()
    {
        if (onEnd != null)
        {
            onEnd();
        }
    }
}
