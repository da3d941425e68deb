/*
 * Animates a UI Text from one integer to another over a set duration, using the up curve when
 * rising and the down curve when falling. ChangeTo stores the endpoints and starts the run. Update
 * advances on unscaled time and writes the curve-scaled value each frame. When the duration is
 * reached, it writes the exact target, calls the end callback and resets.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CountingNumber : MonoBehaviour
{

    [Tooltip("整个文本变化要使用的上升动画曲线")]
    public AnimationCurve m_upCurves = new AnimationCurve(
       new Keyframe(0, 0), new Keyframe(1, 1));
    [Tooltip("整个文本变化要使用的下降动画曲线")]
    public AnimationCurve m_downCurves = new AnimationCurve(
        new Keyframe(0, 1), new Keyframe(1, 0));

    private bool m_isUp;

    private Text m_textObj;

    private bool m_isCanUpdate;
    private float m_totalDuration;
    private float m_curChangeTime;

    private int m_targetCount;
    private int m_baseValue;
    private float m_evaValue;
    private Action _endAction;

    void Awake()
    {
        ResetCounting();

        m_textObj = gameObject.GetComponent<Text>();
    }

    void Update()
    {
        if (m_isCanUpdate)
        {
            // Unscaled time keeps the count running while the time scale is paused or slowed.
            m_curChangeTime += Time.unscaledDeltaTime;

            if (m_isUp)
            {
                m_evaValue = m_upCurves.Evaluate((m_curChangeTime / m_totalDuration));
                // The up curve scales the target, and the base acts as a floor. For 0 to 100 at
                // curve value 0.3 it shows 30, but for 50 to 100 it shows 50 until the scaled
                // value passes it.
                if (m_targetCount * m_evaValue <= m_baseValue)
                {
                    m_textObj.text = m_baseValue.ToString();
                }
                else
                {
                    m_textObj.text = ((int)(m_targetCount * m_evaValue)).ToString();
                }
            }
            else
            {
                m_evaValue = m_downCurves.Evaluate((m_curChangeTime / m_totalDuration));
                // The down curve scales the base, and the target acts as a floor. For 100 to 20 it
                // shows 50 at curve value 0.5 and 20 at 0.1.
                if (m_baseValue * m_evaValue <= m_targetCount)
                {
                    m_textObj.text = m_targetCount.ToString();
                }
                else
                {
                    m_textObj.text = ((int)(m_baseValue * m_evaValue)).ToString();
                }
            }

            if (m_curChangeTime >= m_totalDuration)
            {
                m_textObj.text = m_targetCount.ToString();
                if (_endAction != null) _endAction();
                ResetCounting();
            }
        }
    }

    public void ChangeTo(int oldCount,int targetCount, float duration,Action endAction = null)
    {
        m_isCanUpdate = false;

        m_totalDuration = duration;
        m_curChangeTime = 0;
        m_targetCount = targetCount;
        SetBase(oldCount);
        m_evaValue = 0;

        _endAction = null;
        if (endAction != null) _endAction = endAction;

        // With no Text component or no change, the counter stays idle and the end callback is
        // never invoked.
        if (m_textObj == null || m_baseValue == targetCount)
        {
            return;
        }

        if (m_baseValue < targetCount)
        {
            m_isUp = true;
        }
        else
        {
            m_isUp = false;
        }

        m_isCanUpdate = true;
    }

    public void Clear()
    {
        m_isCanUpdate = false;
        _endAction = null;
    }



    private void ResetCounting()
    {
        m_isCanUpdate = false;
        m_totalDuration = 0;
        m_curChangeTime = 0;
        m_targetCount = 0;
        m_baseValue = 0;
        m_evaValue = 0;
    }

    private void SetBase(int baseCount)
    {
        m_baseValue = baseCount;
    }
}
