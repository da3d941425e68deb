/*
 * Closes award preview bubbles on their own, either when the left mouse button is released over
 * anything but a blocking element or once a bubble has been shown for _autoCloseTime seconds.
 * Update checks only while at least one bubble is showing, and a frame in which a click closed
 * something skips the timed check.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PopupPanelAutoCloser : MonoBehaviour
{
    // 获得奖励，需要自动关闭的面板
    [SerializeField]
    private AwardsPreviewBubble[] _bubbles;

    // 如果获得奖励接受鼠标事件，设置该Tag进行屏蔽，否则有问题。
    private const string _BLOCK_TAG = "RaycastReciever";

    // 自动关闭时间
    [SerializeField]
    private float _autoCloseTime = 4f;

    private void Update()
    {
        if (IsAnyUIShowing())
        {
            if (ClickCloseCheck())
                return;//只要有点击close了就不需要再判断timeclose了

            if (TimeCloseCheck())
                return;
        }
    }

    private bool IsAnyUIShowing()
    {
        for (int i = 0; i < _bubbles.Length; ++i)
            if (_bubbles[i].IsUIShowing)
                return true;

        return false;
    }

    public bool ClickCloseCheck()
    {
        bool isClosed = false;
        if (Input.GetMouseButtonUp(0))      //鼠标左键起
        {
            // One unblocked click closes every bubble that is showing, not just one.
            if (CheckIsCLickOnUnblockedUI(Input.mousePosition)) //未被屏蔽的情况下
            {
                for (int i = 0; i < _bubbles.Length; ++i)
                {
                    if (_bubbles[i].IsUIShowing)
                    {
                        _bubbles[i].CloseUI();
                        isClosed = true;
                    }
                }
            }
        }

        return isClosed;
    }

    // 将鼠标所在的各层次UI归类，未被任何RayBlock屏蔽的情况下，第一个哪个UI则返回true 
    public bool CheckIsCLickOnUnblockedUI(Vector2 screenPos)
    {
        if (EventSystem.current != null)
        {
            PointerEventData pt = new PointerEventData(EventSystem.current);
            pt.position = new Vector2(screenPos.x, screenPos.y);
            List<RaycastResult> results = new List<RaycastResult>();

            EventSystem.current.RaycastAll(pt, results);

            if(results != null && results.Count > 0)
            {
                if(results[0].isValid)
                {
                    if (results[0].gameObject.CompareTag(_BLOCK_TAG))
                        return false;
                }
            }
        }

        return true;
    }

    private bool TimeCloseCheck()
    {
        for (int i = 0; i < _bubbles.Length; ++i)
        {
            // Closes at most one bubble per frame, the first in array order. For example, with the
            // 4 second default, two bubbles past 4 seconds close on two consecutive frames.
            if (_bubbles[i].IsUIShowing && _bubbles[i].TimeShowed >= _autoCloseTime)
            {
                _bubbles[i].CloseUI();
                return true;
            }
        }

        return false;
    }
}
