using System;
using UnityEngine;

/// <summary>
/// A screen of which one stands in the scene (Current): Show turns its content on, Hide turns it
/// off and tells Hided's listeners once the screen goes from shown to hidden.
/// </summary>
public abstract class ContentUIBase<T> : MonoBehaviour where T : ContentUIBase<T>
{
    public static T Current { get; private set; }

    [SerializeField]
    protected GameObject _content;

    public event EventHandler Hided;

    public bool IsShow { get; private set; }

    protected virtual void Awake()
    {
        Current = (T)this;
    }

    protected virtual void OnDestroy()
    {
        if (Current == this)
        {
            Current = null;
        }
    }

    public virtual void Show()
    {
        IsShow = true;
        if (_content != null)
        {
            _content.SetActive(true);
        }
    }

    public virtual void Hide()
    {
        bool wasShown = IsShow;
        IsShow = false;
        if (_content != null)
        {
            _content.SetActive(false);
        }
        if (wasShown && Hided != null)
        {
            Hided(this, EventArgs.Empty);
        }
    }
}
