/*
 * Fill-image progress bar whose value is clamped to a minimum and maximum. Values can be set at
 * once, or tweened upward in Update by a fixed step per frame or a speed per second, with an
 * optional callback when the tween reaches its target. A separate finish callback fires when the
 * value rises to the maximum, either at once or one frame later.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using QuabeRex;

public class ProgressBar : MonoBehaviour {
    [SerializeField]
    private Image fillImage;
    [SerializeField]
    private Text progressText;
    [SerializeField]
    private Text noticeText;
    [SerializeField]
    private float minValue;
    [SerializeField]
    private float maxValue = 1f;
    [SerializeField]
    private bool invokeFinishImmedia = true; //immedia later(after this frame render over)
    [SerializeField]
    private float progressStep = 0.05f;
    [SerializeField]
    private float progressSpeed = 30;
    [SerializeField]
    private ProgressType progressType;

    public System.Action finishedCallback; //进度条完成时回调

    protected Image FillImage
    {
        get
        {
            return this.fillImage;
        }
    }

    /// <summary>
    /// Re-assigns the current value through the setter so fill and text are drawn from the start.
    /// The value begins at 0 and is clamped into range; no finish fires, because the value does not
    /// rise.
    /// </summary>
    protected virtual void Awake()
    {
        this.CurrValue = this.currValue;
    }

    public float MaxValue
    {
        get
        {
            return this.maxValue;
        }
        set
        {
            this.maxValue = value;
        }
    }

    private float currValue;

    public float CurrValue
    {
        get
        {
            return this.currValue;
        }
        set
        {
            bool invoke = false;
            // Checked on the raw value before clamping, so only a rise that reaches the maximum
            // fires. Example: at 0.9, setting 1.2 with max 1 fires and stores 1; setting 1 again
            // while at 1 does not fire.
            if (this.currValue < value && value >= this.maxValue)
            {
                invoke = true;
            }
            this.currValue = Mathf.Clamp(value, this.minValue, this.maxValue);
            this.UpdateFillView();
            if (this.progressText != null)
            {
                this.progressText.text = QuabeRex.Utils.StringUtil.ProgressString(progress);
            }
            if(invoke)
            {
                // Coroutines cannot start on an inactive object, so an inactive bar invokes at
                // once even when the delay is configured.
                if(!invokeFinishImmedia && gameObject.activeInHierarchy)
                {
                    StartCoroutine(DelayInvokeFinished());
                }
                else
                {
                    InvokeFinished();
                }
            }
        }
    }
    protected virtual void UpdateFillView()
    {
        this.fillImage.fillAmount = this.progress;
    }

    public float progress
    {
        get
        {
            // Requires maxValue different from minValue. Example: min 0, max 200 and current 50
            // give 0.25.
            return (currValue - minValue) / (maxValue - minValue);
        }
    }

    public void SetNoticeText(string text)
    {
        if (noticeText != null)
        {
            noticeText.text = text;
        }
    }

    private float targetValue;
    private System.Action onTweenCompleted;
    /// <summary>
    /// The bar only moves upward. A target at or below the current value runs the callback
    /// immediately without storing it and leaves the value unchanged.
    /// </summary>
    public void SetValueTween(float per, System.Action onTweenCompleted = null)
    {
        targetValue = per;
        if(this.CurrValue >= targetValue)
        {
            if(onTweenCompleted != null)
            {
                onTweenCompleted();
            }
        }
        else
        {
            this.onTweenCompleted = onTweenCompleted;
        }
    }

    /// <summary>
    /// Setting the target as well keeps Update from moving the bar afterward.
    /// </summary>
    public void SetValueImmedia(float per)
    {
        targetValue = per;
        CurrValue = per;
    }

    IEnumerator DelayInvokeFinished()
    {
        yield return null;
        InvokeFinished();
    }

    void InvokeFinished()
    {
        if(finishedCallback != null)
        {
            finishedCallback();
        }
    }

    void Update()
    {
        // A target above maxValue can never be reached, because CurrValue is clamped below it, so
        // its completion callback does not fire.
        if (this.CurrValue < targetValue)
        {
            // Speed moves by speed times frame time, so it is frame-rate independent; otherwise
            // it moves a fixed step per frame.
            float value = (progressType == ProgressType.Speed) ? progressSpeed * Time.deltaTime : progressStep;
            // Example: Speed mode at 30 with 0.02 s frames adds 0.6 per frame; Step mode at 0.05
            // takes 20 frames to go from 0 to 1.
            this.CurrValue = Mathf.Min(this.CurrValue + value, targetValue);
            if (currValue == targetValue && onTweenCompleted != null)
            {
                onTweenCompleted();
            }
        }
    }
}
