using System.Collections.Generic;
using QuabeRex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The dim layer under the topmost open box: the active UIBoxOverlayInfo enabled last gets the
/// dim right under it in its parent, with its alpha, and a tap on the dim goes to its
/// BoxOverlayClick. UIBoxOverlayInfoChangedEvent is sent whenever the topmost box changes.
/// While locked, the dim keeps its place among its siblings.
/// </summary>
public class UIBoxOverlay : MonoBehaviour, IPointerClickHandler
{
    public const string UIBoxOverlayInfoChangedEvent = "UIBoxOverlay.UIBoxOverlayInfoChangedEvent";

    private static readonly List<UIBoxOverlayInfo> _infos = new List<UIBoxOverlayInfo>();
    private static UIBoxOverlay _current;
    private static UIBoxOverlayInfo _last;
    private static bool _siblingLocked;

    public static UIBoxOverlay Current
    {
        get { return _current; }
    }

    /// <summary>The box the dim is under now, or null.</summary>
    public UIBoxOverlayInfo LastUIBoxOverlayInfo
    {
        get { return _last; }
    }

    /// <summary>Whether any box wants the dim.</summary>
    public static bool HasBox()
    {
        return _infos.Count > 0;
    }

    internal static void Register(UIBoxOverlayInfo info)
    {
        _infos.Remove(info);
        _infos.Add(info);
        StaticUpdateView();
    }

    internal static void Unregister(UIBoxOverlayInfo info)
    {
        if (_infos.Remove(info))
        {
            StaticUpdateView();
        }
    }

    public static void StaticLockSibling()
    {
        _siblingLocked = true;
    }

    public static void StaticUnLockSibling()
    {
        _siblingLocked = false;
        StaticUpdateView();
    }

    /// <summary>Puts the dim under the topmost box again (after a box changed its alpha or order).</summary>
    public static void StaticUpdateView()
    {
        _infos.RemoveAll(info => info == null);
        UIBoxOverlayInfo last = _infos.Count > 0 ? _infos[_infos.Count - 1] : null;
        if (_current != null)
        {
            _current.UpdateView(last);
        }
        if (last != _last)
        {
            _last = last;
            EventManager.ExecuteEvent(UIBoxOverlayInfoChangedEvent);
        }
    }

    void Awake()
    {
        _current = this;
    }

    void OnDestroy()
    {
        if (_current == this)
        {
            _current = null;
        }
    }

    private void UpdateView(UIBoxOverlayInfo last)
    {
        Image image = GetComponent<Image>();
        if (last == null)
        {
            if (image != null)
            {
                image.enabled = false;
            }
            return;
        }
        if (image != null)
        {
            image.enabled = true;
            Color c = image.color;
            c.a = last.alphaValue;
            image.color = c;
        }
        if (_siblingLocked)
        {
            return;
        }
        Transform box = last.transform;
        if (box.parent != null)
        {
            transform.SetParent(box.parent, false);
            int index = box.GetSiblingIndex();
            transform.SetSiblingIndex(transform.GetSiblingIndex() < index ? index - 1 : index);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (_last != null && _last.BoxOverlayClick != null)
        {
            _last.BoxOverlayClick();
        }
    }
}
