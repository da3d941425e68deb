/*
 * Map-side entry object for the board game activity: it exposes its live instance through Current
 * and forwards clicks on its GameObject to BoardGameActivityEntry whenever an entry instance
 * exists.
 */
using UnityEngine;

public class BoardGameActivityMapController : ActivityMapBaseController
{
    static BoardGameActivityMapController _current = null;
    public static BoardGameActivityMapController Current
    {
        get
        {
            return _current;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        _current = this;
        EventTriggerListener.Get(gameObject).onClick += OnClicked;
    }

    void OnClicked(GameObject obj)
    {
        if (BoardGameActivityEntry.Instance != null)
        {
            BoardGameActivityEntry.Instance.OnClick();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Cleared here so Current is null once the object is destroyed.
        _current = null;
    }
}
