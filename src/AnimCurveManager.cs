using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Flies objects along named curves: over info.duration seconds the object's local position goes from
/// info.startPos by (distanceX, distanceY) weighted by the curve's x and y shapes, its scale (where the
/// curve has a scale shape) is startScale plus (scaleX, scaleY) weighted by that shape, and in the last
/// fadeOutTimePercentage of the time its sprites fade out; then endCallBack is called. A name that no
/// curve carries flies along the default shapes. Made on first use when no scene object holds it.
/// </summary>
public class AnimCurveManager : MonoBehaviour
{
    [Serializable]
    public class NamedCurve
    {
        public string name;
        public AnimationCurve curveX = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        public AnimationCurve curveY = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        public AnimationCurve curveScale = new AnimationCurve();
    }

    private static AnimCurveManager _current;

    public static AnimCurveManager Current
    {
        get
        {
            if (_current == null)
            {
                GameObject go = new GameObject("AnimCurveManager");
                _current = go.AddComponent<AnimCurveManager>();
            }
            return _current;
        }
    }

    public List<NamedCurve> curves = new List<NamedCurve>();

    private readonly NamedCurve _defaultCurve = new NamedCurve();
    private readonly List<KeyValuePair<AnimCurveInfo, NamedCurve>> _flying = new List<KeyValuePair<AnimCurveInfo, NamedCurve>>();

    private void Awake()
    {
        _current = this;
    }

    private void OnDestroy()
    {
        if (_current == this)
        {
            _current = null;
        }
    }

    public void CurveFlyTo(AnimCurveInfo info, string curveName)
    {
        NamedCurve curve = curves.Find(c => c.name == curveName);
        info.timeCount = 0f;
        _flying.Add(new KeyValuePair<AnimCurveInfo, NamedCurve>(info, curve ?? _defaultCurve));
        Apply(info, curve ?? _defaultCurve, 0f);
    }

    private void Update()
    {
        foreach (KeyValuePair<AnimCurveInfo, NamedCurve> pair in _flying.ToArray())
        {
            AnimCurveInfo info = pair.Key;
            info.timeCount += Time.deltaTime;
            float progress = info.duration > 0f ? Mathf.Clamp01(info.timeCount / info.duration) : 1f;
            Apply(info, pair.Value, progress);
            if (progress >= 1f)
            {
                _flying.Remove(pair);
                if (info.endCallBack != null)
                {
                    info.endCallBack();
                }
            }
        }
    }

    private static void Apply(AnimCurveInfo info, NamedCurve curve, float progress)
    {
        if (info.curveObj == null)
        {
            return;
        }
        Transform t = info.curveObj.transform;
        float x = info.distanceX * curve.curveX.Evaluate(progress);
        float y = info.distanceY * curve.curveY.Evaluate(progress);
        t.localPosition = new Vector3(info.startPos.x + x, info.startPos.y + y, t.localPosition.z);
        if (curve.curveScale.length > 0)
        {
            float s = curve.curveScale.Evaluate(progress);
            t.localScale = new Vector3(info.startScale.x + info.scaleX * s, info.startScale.y + info.scaleY * s, t.localScale.z);
        }
        if (info.fadeOutTimePercentage > 0f && progress > 1f - info.fadeOutTimePercentage)
        {
            float alpha = (1f - progress) / info.fadeOutTimePercentage;
            foreach (SpriteRenderer sr in info.curveObj.GetComponentsInChildren<SpriteRenderer>())
            {
                Color c = sr.color;
                c.a = alpha;
                sr.color = c;
            }
        }
        if (info.updateCallBack != null)
        {
            info.updateCallBack(x, y);
        }
    }
}
