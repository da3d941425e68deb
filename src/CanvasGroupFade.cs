/*
 * Fades a CanvasGroup's alpha linearly between zero and the alpha it had at Awake, driven frame by
 * frame from Update. FadeInAnim and FadeOutAnim pick a target and pass it to ActionAnim, which
 * records a speed and an end time. Update steps the alpha until that end time, then snaps to the
 * target and finishes through StopActionAnim, which runs the pending callback. Starting a new fade
 * first ends the running one, so the old fade's callback fires at once.
 */
using System;
using UnityEngine;

/// <summary>
/// 界面的身体渐变出现和消失,使用CanvasGroup,需要确保Canvas上有CanvasGroup
/// </summary>
public class CanvasGroupFade : MonoBehaviour
{
    public CanvasGroup canvasGroup;

    public float fadeInTime = 0.3f;
    public float fadeOutTime = 0.1f;

    /// <summary>
    /// Alpha captured in Awake; it is the fade-in target and the value ResetAlpha restores.
    /// </summary>
    private float _alpValue;

    private bool _action = false;
    private float _targetAlpValue = 0;
    private float _changeAplSpeed = 1;
    private float _endTime = 0;
    private Action _actionCallBack;

    public void FadeInAnim(Action actionCallBack = null)
    {
        if (canvasGroup != null)
        {
            // Only restarts when idle or while fading out (negative speed), so a second call
            // during a fade-in is ignored along with its callback.
            if (!_action || _changeAplSpeed < 0)
            {
                canvasGroup.alpha = 0;
                ActionAnim(_alpValue, actionCallBack);
            }
        }
    }

    public void FadeOutAnim(Action actionCallBack = null)
    {
        if (canvasGroup != null)
        {
            if (!_action || _changeAplSpeed > 0)
            {
                ActionAnim(0, actionCallBack);
            }
        }
    }

    /// <summary>
    /// 停止动画
    /// </summary>
    public void StopActionAnim()
    {
        _action = false;
        // The callback is cleared before it runs, so a callback that starts another fade is not
        // invoked a second time by ActionAnim's own StopActionAnim call.
        Action action = _actionCallBack;
        _actionCallBack = null;
        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// 重置Alpha
    /// </summary>
    public void ResetAlpha()
    {
        canvasGroup.alpha = _alpValue;
    }

    private void ActionAnim(float targetAlpValue, Action actionCallBack)
    {
        StopActionAnim();
        _actionCallBack = actionCallBack;
        var diffAlpValue = targetAlpValue - canvasGroup.alpha;
        // Already at the target: finish at once, which still runs the new callback.
        if (diffAlpValue == 0)
        {
            StopActionAnim();
            return;
        }
        _action = true;
        _targetAlpValue = targetAlpValue;
        var time = diffAlpValue > 0 ? fadeInTime : fadeOutTime;
        // Units per second, e.g. 0 to 1 over fadeInTime 0.3 gives about 3.33, and 1 to 0 over
        // fadeOutTime 0.1 gives -10; FadeInAnim and FadeOutAnim test the sign.
        _changeAplSpeed = diffAlpValue / time;
        _endTime = Time.time + time;
    }

    #region 生命周期

    // Use this for initialization
    private void Awake()
    {
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }
        if (canvasGroup == null)
        {
            canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }
        if (canvasGroup != null)
        {
            _alpValue = canvasGroup.alpha;
        }
    }
    
    // Update is called once per frame
    private void Update()
    {
        if (_action)
        {
            if (Time.time < _endTime)
            {
                canvasGroup.alpha += _changeAplSpeed * Time.deltaTime;
            }
            else
            {
                // Snapping on the last frame removes any overshoot or shortfall left by the
                // per-frame steps.
                canvasGroup.alpha = _targetAlpValue;
                StopActionAnim();
            }
        }
    }

    #endregion
}
