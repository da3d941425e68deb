/*
 * Drives a target Transform's local position, scale and z rotation from AnimationCurves, with
 * CurveTemplateInfo holding the amounts, timing and mode. Setting isExecute to true snapshots the
 * starting position and scale, builds the path direction and applies the first frame. Update then
 * advances a delay-inclusive clock scaled by info.scale. Animation maps that clock onto curve
 * time, writes the transform, fires progress callbacks crossed since the last frame, and stops the
 * component when a non-looping run ends. Stopping fires the end or interrupt callback and, with
 * autoDestroy, clears the component and returns its GameObject to ObjectPool.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Serializable so Unity shows and saves the settings as a nested field of CurveTemplate.
/// </summary>
[Serializable]
public class CurveTemplateInfo
{
    [Tooltip("延迟播放时长")]
    public float delay;
    [Tooltip("表示x坐标值的变化量")]
    public float distanceX;
    [Tooltip("表示y坐标值的变化量")]
    public float distanceY;
    [Tooltip("表示z坐标值的变化量")]
    public float distanceZ;
    [Tooltip("如果moveTo为True，则表示目标z旋转值；如果moveTo为False，则表示z旋转值的变化量")]
    public int rotationZ;
    [Tooltip("是否是循环动画")]
    public bool loop;
    [Tooltip("播放速率")]
    public float scale = 1;
    [Tooltip("是否绝对控制")]
    public bool moveTo = true;
    [Tooltip("是否使用Path-Dir曲线；-1，不使用；0，使用并且修改XY坐标值；1，使用并且修改XZ坐标值；2，使用并且修改YZ坐标值")]
    public int path = -1;
    [Tooltip("Path-Dir曲线，偏移比例（相对于制作曲线的效果）")]
    public float pathRate = 1;
    /// <summary>
    /// A positive value stretches the curves to last this many seconds; otherwise the latest key
    /// time among the curves is the length.
    /// </summary>
    [Tooltip("动画播放时长")]
    public float duration = -1;
    [Tooltip("如果moveTo为True，则表示目标x缩放值；如果moveTo为False，则表示x缩放值的变化量")]
    public float scaleX = 1;
    [Tooltip("如果moveTo为True，则表示目标y缩放值；如果moveTo为False，则表示y缩放值的变化量")]
    public float scaleY = 1;
    [Tooltip("是否动画播放完毕，自动销毁")]
    public bool autoDestroy = true;

    /// <summary>
    /// Restores field defaults.
    /// </summary>
    public void Reset()
    {
        // The values match the field initializers; CurveTemplate.Reset calls this before the
        // object goes back to the pool.
        scale = 1;
        moveTo = true;
        path = -1;
        pathRate = 1;
        delay = 0;
        duration = -1;
        distanceX = 0;
        distanceY = 0;
        distanceZ = 0;
        scaleX = 1;
        scaleY = 1;
        rotationZ = 0;
        loop = false;
        autoDestroy = true;
    }

    /// <summary>
    /// Copies each of the fourteen settings; a new field must be added here, in Reset and in
    /// ToString to stay in step.
    /// </summary>
    public void SetInfo(CurveTemplateInfo info)
    {
        this.scale = info.scale;
        this.moveTo = info.moveTo;
        this.path = info.path;
        this.pathRate = info.pathRate;
        this.delay = info.delay;
        this.duration = info.duration;
        this.distanceX = info.distanceX;
        this.distanceY = info.distanceY;
        this.distanceZ = info.distanceZ;
        this.scaleX = info.scaleX;
        this.scaleY = info.scaleY;
        this.rotationZ = info.rotationZ;
        this.loop = info.loop;
        this.autoDestroy = info.autoDestroy;
    }

    public override string ToString()
    {
        return string.Format("[CurveTemplateInfo] scale = " + scale + " moveTo = " + moveTo + " path = " + path + " delay = " + delay + " duration = " + duration
            + " distanceX = " + distanceX + " distanceY = " + distanceY + " distanceZ = " + distanceZ + " scaleX = " + scaleX + " scaleY = " + scaleY
            + " rotationZ = " + rotationZ + " loop = " + loop + " autoDestroy = " + autoDestroy);
    }
}

/// <summary>
/// 动画进度回调
/// </summary>
public class FloatCallBack
{
    /// <summary>
    /// Progress fraction, measured after the delay, at which callBack fires once it is crossed.
    /// </summary>
    public float floatValue;
    public Action callBack;
}

/// <summary>
/// 动画曲线模板
/// Path-Dir曲线制作方式：普通做法，例如（1, 0, 0）中x坐标，从（0，0，0）变化到（0，5，0），制作相关动画，y坐标；即此时缺省velAxis为(0,1,0)，往前发射，效果是，往前跳跃的弧线；
/// 最终使用Path-Dir曲线的效果为，沿velAxis的方向，沿输入的效果曲线内容变化，如下的例子（info.path=0）；
/// </summary>
public class CurveTemplate : MonoBehaviour
{
    [Tooltip("曲线控制的目标")]
    public Transform target;
    [Tooltip("普通曲线，x坐标系的变化曲线")]
    public AnimationCurve animX;
    [Tooltip("普通曲线，y坐标系的变化曲线")]
    public AnimationCurve animY;
    [Tooltip("普通曲线，z坐标系的变化曲线")]
    public AnimationCurve animZ;
    [Tooltip("Path-Dir曲线，偏移变化曲线")]
    public AnimationCurve path;
    [Tooltip("Path-Dir曲线，方向变化曲线")]
    public AnimationCurve dir;
    [Tooltip("x的缩放曲线")]
    public AnimationCurve animScaleX;
    [Tooltip("y的缩放曲线")]
    public AnimationCurve animScaleY;
    [Tooltip("z旋转的缩放曲线")]
    public AnimationCurve animRotationZ;
    [Tooltip("曲线配置信息")]
    public CurveTemplateInfo info;
    [Tooltip("动画百分比回调")]
    public List<FloatCallBack> progressCallBacks = new List<FloatCallBack>();
    [Tooltip("动画打断回调")]
    public Action interruptCallBack;
    [Tooltip("动画完成回调")]
    public Action endCallBack;
    /// <summary>
    /// Position and scale captured when execution starts; moveTo mode offsets from these rather
    /// than from the current transform.
    /// </summary>
    private Vector3 originalPos;
    private Vector3 originalScale;
    /// <summary>
    /// Direction at right angles to the distance vector, along which the path curve offsets the
    /// target.
    /// </summary>
    private Vector3 pathDir;
    /// <summary>
    /// Seconds since start, including the delay and scaled by info.scale.
    /// </summary>
    private float timeCount;
    /// <summary>
    /// Starts at -1 so callbacks set at progress 0 fire on the first frame.
    /// </summary>
    private float lastProgress = -1;
    /// <summary>
    /// Curve time of the previous frame, used by the delta mode to move by the change since then.
    /// </summary>
    private float _lastTime;
    private bool _isExecute;
    /// <summary>
    /// -1 means not yet computed; after the first computation it is not refreshed when the curves
    /// change.
    /// </summary>
    private float _curveMaxDuration = -1;
    /// <summary>
    /// 执行或结束动画组件
    /// </summary>
    public bool isExecute
    {
        get
        {
            return _isExecute;
        }
        set
        {
            // Setting the current value again does nothing, so a running animation is not
            // restarted.
            if (_isExecute == value)
            {
                return;
            }
            _isExecute = value;
            if (_isExecute == true)
            {
                lastProgress = -1;
                timeCount = 0;
                _lastTime = 0;
                // target must be assigned before starting, because it is read here before
                // Animation's null check.
                originalPos = target.localPosition;
                originalScale = target.localScale;
                if (info.path == 0)
                {
                    // Rotates the distance vector a quarter turn in the chosen plane; distances
                    // (3, 4) in XY give pathDir (-4, 3, 0). For any other path value pathDir keeps
                    // its earlier value.
                    pathDir = new Vector3(-info.distanceY, info.distanceX, 0);
                }
                else if (info.path == 1)
                {
                    pathDir = new Vector3(-info.distanceZ, 0, info.distanceX);
                }
                else if (info.path == 2)
                {
                    pathDir = new Vector3(0, -info.distanceZ, info.distanceY);
                }
                // Applies the curve values at time 0 at once, even when a delay is set, and fires
                // callbacks at progress 0.
                Animation(0);
            }
            else
            {
                // Only a non-looping run that reaches its end sets isExecute false with timeCount
                // at or past Length, so looping or early stops count as interrupts.
                if (timeCount < Length || gameObject == null || info.loop)
                {
                    if (interruptCallBack != null)
                    {
                        interruptCallBack();
                    }
                }
                else
                {
                    if (endCallBack != null)
                    {
                        endCallBack();
                    }
                }
                if (info.autoDestroy)
                {
                    // Reset runs after the callbacks, so they can still read target and info
                    // before they are cleared.
                    Reset();
                    ObjectPool.PoolDestroy(this.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Latest key time across all eight curves, computed on first use.
    /// </summary>
    private float CurveMaxDuration
    {
        get
        {
            if (_curveMaxDuration < 0)
            {
                UpdateCurveMaxDuration();
            }
            return _curveMaxDuration;
        }
    }
    /// <summary>
    /// 获取动画播放时间
    /// </summary>
    public float Duration
    {
        // For example, info.duration 2 with curves ending at 0.5 gives 2; with info.duration -1 it
        // gives 0.5.
        get
        {
            if (info.duration > 0)
            {
                return info.duration;
            }
            return CurveMaxDuration;
        }
    }

    /// <summary>
    /// 动画进度
    /// </summary>
    /// <returns></returns>
    public float Progress()
    {
        // Excludes the delay and is not wrapped for loops, so it keeps growing past 1; delay 1,
        // Duration 2, timeCount 2 gives 0.5.
        if (isExecute)
        {
            return TimeCount(false) / Duration;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// 已经执行的动画时间
    /// </summary>
    /// <param name="accoutDelay">计时时候是否将延时的时长计入</param>
    /// <returns></returns>
    public float TimeCount(bool accoutDelay)
    {
        if (accoutDelay)
        {
            return timeCount;
        }
        else
        {
            // While still in the delay the elapsed animation time is reported as 0.
            if (timeCount < info.delay)
            {
                return 0;
            }
            else
            {
                return timeCount - info.delay;
            }
        }
    }

    public float Length
    {
        get
        {
            // Total run time including the delay; stopping compares timeCount against it to choose
            // end or interrupt.
            return Duration + info.delay;
        }
    }

    /// <summary>
    /// Unity also calls a method with this name in the editor when the component is added or reset.
    /// </summary>
    void Reset()
    {
        info.Reset();
        interruptCallBack = null;
        endCallBack = null;
        target = null;
        progressCallBacks.Clear();
    }

    private void Update()
    {
        if (!isExecute)
        {
            return;
        }
        // A scale of 2 plays twice as fast and 0 freezes the animation.
        timeCount += Time.deltaTime * info.scale;
        Animation(timeCount - info.delay);
    }

    /// <summary>
    /// time is seconds since the delay ended, scaled by info.scale.
    /// </summary>
    private void Animation(float time)
    {
        if (target == null)
        {
            isExecute = false;
            return;
        }
        // Negative time means the delay has not passed yet, so the transform is left unchanged.
        if (time < 0)
        {
            return;
        }
        bool end = false;
        if (info.duration > 0)
        {
            // Normalizes to 0..1, wraps or clamps, then maps onto the curve key range; duration 2,
            // curves ending at 0.5, time 1 gives 0.5 then 0.25.
            time /= Duration;
            if (time >= 1)
            {
                if (info.loop)
                {
                    time = time % 1;
                }
                else
                {
                    end = true;
                    time = 1;
                }

            }
            time *= CurveMaxDuration;
        }
        else
        {
            // Here Duration is the curve length itself, so wrapping and clamping work in curve
            // seconds directly.
            if (time >= Duration)
            {
                if (info.loop)
                {
                    time = time % Duration;
                }
                else
                {
                    end = true;
                    time = Duration;
                }
            }
        }

        Vector3 toPos = target.localPosition;
        Vector3 toScale = target.localScale;
        if (info.moveTo)
        {
            // Absolute mode: each frame sets the position from originalPos plus curve value times
            // distance, so earlier frames do not build up.
            if (info.path < 0)
            {
                if (animX.length > 0)
                {
                    toPos.x = originalPos.x + animX.Evaluate(time) * info.distanceX;
                }
                if (animY.length > 0)
                {
                    toPos.y = originalPos.y + animY.Evaluate(time) * info.distanceY;
                }
                if (animZ.length > 0)
                {
                    toPos.z = originalPos.z + animZ.Evaluate(time) * info.distanceZ;
                }
            }
            else
            {
                float distanceValue = 0;
                if (path.length > 0)
                {
                    // Position is originalPos plus path value times pathRate along pathDir, plus
                    // the dir value times the distance vector.
                    distanceValue = path.Evaluate(time);
                }
                distanceValue *= info.pathRate;
                float dirValue = dir.Evaluate(time);
                toPos.x = originalPos.x + distanceValue * pathDir.x + dirValue * info.distanceX;
                toPos.y = originalPos.y + distanceValue * pathDir.y + dirValue * info.distanceY;
                toPos.z = originalPos.z + distanceValue * pathDir.z + dirValue * info.distanceZ;
            }
            if (animScaleX.length > 0)
            {
                // Absolute scale multiplies the curve value by the target amount and the starting
                // scale.
                toScale.x = animScaleX.Evaluate(time) * (info.scaleX) * originalScale.x;
            }
            if (animScaleY.length > 0)
            {
                toScale.y = animScaleY.Evaluate(time) * (info.scaleY) * originalScale.y;
            }
        }
        else
        {
            if (info.path < 0)
            {
                // Delta mode adds only the change since _lastTime to the current position, so
                // other code moving the target in between keeps its effect.
                if (animX.length > 0)
                {
                    toPos.x += (animX.Evaluate(time) - animX.Evaluate(_lastTime)) * info.distanceX;
                }
                if (animY.length > 0)
                {
                    toPos.y += (animY.Evaluate(time) - animY.Evaluate(_lastTime)) * info.distanceY;
                }
                if (animZ.length > 0)
                {
                    toPos.z += (animZ.Evaluate(time) - animZ.Evaluate(_lastTime)) * info.distanceZ;
                }
            }
            else
            {
                float distanceValue = 0;
                if (path.length > 0)
                {
                    distanceValue = path.Evaluate(time) - path.Evaluate(_lastTime);
                }
                distanceValue *= info.pathRate;
                float dirValue = dir.Evaluate(time) - dir.Evaluate(_lastTime);
                toPos.x += distanceValue * pathDir.x + dirValue * info.distanceX;
                toPos.y += distanceValue * pathDir.y + dirValue * info.distanceY;
                toPos.z += distanceValue * pathDir.z + dirValue * info.distanceZ;
            }
            if (animScaleX.length > 0)
            {
                
                // The delta for scale is not multiplied by originalScale, unlike the absolute
                // mode.
                toScale.x += (animScaleX.Evaluate(time) - animScaleX.Evaluate(_lastTime)) * (info.scaleX);
            }
            if (animScaleY.length > 0)
            {
                toScale.y += (animScaleY.Evaluate(time) - animScaleY.Evaluate(_lastTime)) * (info.scaleY);
            }

        }
        if (animRotationZ.length > 0)
        {
            // Keeps the current x and y Euler angles and replaces only z.
            Vector3 debug = target.localRotation.eulerAngles;
            target.localRotation = Quaternion.Euler(debug.x, debug.y, animRotationZ.Evaluate(time) * info.rotationZ);
        }
        target.localPosition = toPos;
        target.localScale = toScale;
        // Stored in curve time, the same space as the Evaluate calls above.
        _lastTime = time;

        float progress = TimeCount(false) / Duration;
        if (info.loop)
        {
            // A looping run keeps only the fraction, e.g. 2.3 becomes 0.3.
            progress = progress - Mathf.FloorToInt(progress);
        }

        // When a loop wraps (progress falls below lastProgress), callbacks above lastProgress up
        // to 1 and those up to the wrapped progress both fire, so a wrap misses none.
        if (info.loop && progress < lastProgress)
        {
            // Inside these loops info is the callback entry, not the info settings field.
            foreach (FloatCallBack info in progressCallBacks)
            {
                if (info.callBack == null)
                {
                    continue;
                }
                // With lastProgress 0.9 and progress 0.1, callbacks at 0.95, 1.0, 0 and 0.05 all
                // fire.
                if ((info.floatValue > lastProgress && info.floatValue <= 1) || (info.floatValue > -1 && info.floatValue <= progress))
                {
                    info.callBack();
                }
            }
        }
        else
        {
            foreach (FloatCallBack info in progressCallBacks)
            {
                if (info.callBack == null)
                {
                    continue;
                }
                // Fires callbacks in the range above lastProgress up to progress, so each fires
                // once per pass.
                if (info.floatValue > lastProgress && info.floatValue <= progress)
                {
                    info.callBack();
                }
            }
        }
        lastProgress = progress;
        if (end)
        {
            // Stopping after the callbacks lets a callback at progress 1 fire before endCallBack.
            isExecute = false;
        }
    }

    private void UpdateCurveMaxDuration()
    {
        // Starts at 0 so a template whose curves are all empty yields 0.
        _curveMaxDuration = 0;
        _curveMaxDuration = Mathf.Max(_curveMaxDuration, GetDuration(this.animX));
        _curveMaxDuration = Mathf.Max(_curveMaxDuration, GetDuration(this.animY));
        _curveMaxDuration = Mathf.Max(_curveMaxDuration, GetDuration(this.animZ));
        _curveMaxDuration = Mathf.Max(_curveMaxDuration, GetDuration(this.path));
        _curveMaxDuration = Mathf.Max(_curveMaxDuration, GetDuration(this.dir));
        _curveMaxDuration = Mathf.Max(_curveMaxDuration, GetDuration(this.animScaleX));
        _curveMaxDuration = Mathf.Max(_curveMaxDuration, GetDuration(this.animScaleY));
        _curveMaxDuration = Mathf.Max(_curveMaxDuration, GetDuration(this.animRotationZ));
    }

    /// <summary>
    /// Returns the latest key time in the curve, or 0 when it has no keys.
    /// </summary>
    public float GetDuration(AnimationCurve ac)
    {
        float time = 0;
        for (int i = 0; i < ac.length; i++)
        {
            time = Mathf.Max(time, ac.keys[i].time);
        }
        return time;
    }

    public Vector3 GetOriginalScale()
    {
        // Scale captured at the last start; Reset does not clear it.
        return originalScale;
    }

}
