/*
 * Keeps one connecting-to-server overlay in UIManager's cache and shows or hides it with a fade.
 * Awake registers the component and starts it hidden, and instance reads it back from the cache.
 * Show(float) also starts a coroutine that calls Hide after the delay. Hide deactivates the object
 * and invokes onHide each time it runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ConnectingServerCanvas : MonoBehaviour, UICacheInfo
{
    private CanvasGroupFade _fade;
    private bool _isShowing;
    public Action onHide;

    public static ConnectingServerCanvas instance
    {
        get
        {
            return QuabeRex.Singleton<UIManager>.Instance.GetCacheGameObject<ConnectingServerCanvas>();
        }
    }

    private void Awake()
    {
        // A failed registration returns early, leaving _fade unset and the object not hidden.
        if (!QuabeRex.Singleton<UIManager>.Instance.AddCacheGameObject<ConnectingServerCanvas>(this))
        {
            return;
        }
        _fade = GetComponent<CanvasGroupFade>();
        Hide();
    }

    #region UICacheInfo

    UIHolderType UICacheInfo.HolderType()
    {
        return UIHolderType.Info;
    }

    bool UICacheInfo.GlobalCache()
    {
        return true;
    }
    UnityEngine.GameObject UICacheInfo.CacheGameObject()
    {
        return this.gameObject;
    }
    #endregion

    public bool IsShowing { get { return _isShowing; } }
    public void Show()
    {
        // Stopping coroutines before the early return means calling Show again while visible
        // cancels a pending auto-hide.
        StopAllCoroutines();
        if (_isShowing)
        {
            return;
        }
        _isShowing = true;
        gameObject.SetActive(true);
        _fade.FadeInAnim();
    }
    public void Show(float autoHideDelayTime)
    {
        // A non-positive delay returns before Show is called, so the canvas is not shown at all.
        if (autoHideDelayTime <= 0)
        {
            return;
        }
        Show();
        StartCoroutine(DelayHide(autoHideDelayTime));
    }

    private System.Collections.IEnumerator DelayHide(float delayTime)
    {
        if (delayTime <= 0)
        {
            Hide();
            yield break;
        }
        yield return new WaitForSeconds(delayTime);
        Hide();
    }

    public void Hide()
    {
        StopAllCoroutines();
        _isShowing = false;
        gameObject.SetActive(false);
        _fade.FadeOutAnim();
        if(onHide != null)
        {
            // onHide also runs for the Hide call made in Awake.
            onHide();
        }
    }
}
