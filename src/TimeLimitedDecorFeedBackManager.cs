/*
 * Listens for the progress-display event and, on first use, instantiates the display prefab,
 * stretches it over its parent and caches its view component. It then forwards the content,
 * auto-skip flag and callback to that view, and later events reuse the cached view. Current points
 * at the most recently awakened instance. OnDestroy clears Current and unregisters the handler.
 */
using UnityEngine;
using QuabeRex;
using System;

public class TimeLimitedDecorFeedBackManager : MonoBehaviour
{
    public const string DisplayViewPath = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/common/TimeLimitedDecorProgressDisplayBox.prefab";
    public const string TIMELIMITEDDECOR_PRGORESS_DISPLAY_EVENT = "Show_TimeLimitedDecorProgressDisplay_Event";
    public const string TIMELIMITEDDECORFEEDBACK_BOX_HIDE_EVENT = "TimeLimitedDecorFeedback_Box_Hide_event";
    
    private TimeLimitedDecorFeedBackView _displayView;

    private static TimeLimitedDecorFeedBackManager _instance = null;
    public static TimeLimitedDecorFeedBackManager Current { get { return _instance; } }

    void Awake()
    {
        _instance = this;

        // The string, bool, Action type arguments must match both the senders and the
        // UnregisterEvent call in OnDestroy, or the handler is neither reached nor removed.
        EventManager.RegisterEvent<string, bool, Action>(TIMELIMITEDDECOR_PRGORESS_DISPLAY_EVENT, OnDisplayShow);
    }

    private void OnDisplayShow(string content, bool isAutoSkip, Action callback)
    {
        // If the prefab fails to load or lacks the view component, _displayView stays null and the
        // event is dropped. The next event tries to instantiate the prefab again.
        if (_displayView == null)
        {
            GameObject parentObject = AssetUtility.InstantiatePrefab(DisplayViewPath);

            if (parentObject != null)
            {
                if (TutorialManager.Current != null)
                {
                    parentObject.transform.parent = TutorialManager.Current.transform;
                }

                RectTransform parentRt = parentObject.GetComponent<RectTransform>();
                // Anchors spanning 0 to 1 with a zero sizeDelta make the rect exactly fill its
                // parent.
                parentRt.anchorMin = Vector2.zero;
                parentRt.anchorMax = Vector2.one;
                parentRt.pivot = Vector2.one * 0.5f;
                parentRt.sizeDelta = Vector2.zero;
                parentRt.localScale = Vector3.one;
                parentRt.localRotation = Quaternion.identity;
                parentRt.SetAsFirstSibling();
                parentRt.localPosition = Vector3.zero;
                _displayView = parentObject.GetComponent<TimeLimitedDecorFeedBackView>();
            }
        }

        if (_displayView != null)
        {
            _displayView.Show(content, isAutoSkip, callback);
        }
    }

    void OnDestroy()
    {
        _instance = null;

        EventManager.UnregisterEvent<string, bool, Action>(TIMELIMITEDDECOR_PRGORESS_DISPLAY_EVENT, OnDisplayShow);
    }
}
