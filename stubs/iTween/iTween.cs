// Stands in for iTween (the tweening component): ValueTo and MoveTo add an iTween component to the
// target that moves its value on the frame loop, with delay, ease, loop and completion callbacks;
// PointOnPath and PathLength follow the Catmull-Rom curve through a path's points. Callbacks are
// given as delegates: "onupdate" an Action<float> (ValueTo) and "oncomplete" an Action.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad,
        easeOutQuad,
        easeInOutQuad,
        easeOutExpo,
        linear
    }

    public enum LoopType
    {
        none,
        loop,
        pingPong
    }

    enum Kind
    {
        Value,
        Move
    }

    Kind _kind;
    float _fromValue;
    float _toValue;
    Vector3 _fromPosition;
    Vector3 _toPosition;
    bool _isLocal;
    float _time = 1f;
    float _delay;
    float _elapsed;
    bool _reverse;
    EaseType _ease = EaseType.easeOutExpo;
    LoopType _loop = LoopType.none;
    Action<float> _onUpdate;
    Action _onComplete;

    public static void ValueTo(GameObject target, Hashtable args)
    {
        iTween tween = Launch(target, args, Kind.Value);
        tween._fromValue = Convert.ToSingle(args["from"]);
        tween._toValue = Convert.ToSingle(args["to"]);
        tween._onUpdate = args["onupdate"] as Action<float>;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        iTween tween = Launch(target, args, Kind.Move);
        tween._isLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
        tween._fromPosition = tween._isLocal ? target.transform.localPosition : target.transform.position;
        tween._toPosition = (Vector3)args["position"];
    }

    static iTween Launch(GameObject target, Hashtable args, Kind kind)
    {
        iTween tween = target.AddComponent<iTween>();
        tween._kind = kind;
        if (args.ContainsKey("time"))
        {
            tween._time = Convert.ToSingle(args["time"]);
        }
        if (args.ContainsKey("delay"))
        {
            tween._delay = Convert.ToSingle(args["delay"]);
        }
        if (args.ContainsKey("easetype"))
        {
            tween._ease = (EaseType)args["easetype"];
        }
        if (args.ContainsKey("looptype"))
        {
            tween._loop = (LoopType)args["looptype"];
        }
        tween._onComplete = args["oncomplete"] as Action;
        return tween;
    }

    void Update()
    {
        if (_delay > 0f)
        {
            _delay -= Time.deltaTime;
            if (_delay > 0f)
            {
                return;
            }
        }
        _elapsed += Time.deltaTime;
        float t = _time <= 0f ? 1f : Mathf.Clamp01(_elapsed / _time);
        Apply(Ease(_ease, _reverse ? 1f - t : t));
        if (t < 1f)
        {
            return;
        }
        if (_loop == LoopType.none)
        {
            Destroy(this);
            if (_onComplete != null)
            {
                _onComplete();
            }
            return;
        }
        _elapsed = 0f;
        if (_loop == LoopType.pingPong)
        {
            _reverse = !_reverse;
        }
    }

    void Apply(float f)
    {
        if (_kind == Kind.Value)
        {
            if (_onUpdate != null)
            {
                _onUpdate(_fromValue + (_toValue - _fromValue) * f);
            }
            return;
        }
        Vector3 p = _fromPosition + (_toPosition - _fromPosition) * f;
        if (_isLocal)
        {
            transform.localPosition = p;
        }
        else
        {
            transform.position = p;
        }
    }

    internal static float Ease(EaseType ease, float t)
    {
        switch (ease)
        {
            case EaseType.easeInQuad:
                return t * t;
            case EaseType.easeOutQuad:
                return -t * (t - 2f);
            case EaseType.easeInOutQuad:
                return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
            case EaseType.easeOutExpo:
                return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            default:
                return t;
        }
    }

    // The point at percent (0..1) along the Catmull-Rom curve through the path's points, with the
    // end points repeated outward as control points.
    public static Vector3 PointOnPath(Vector3[] path, float percent)
    {
        if (path.Length == 1)
        {
            return path[0];
        }
        int sections = path.Length - 1;
        int current = Mathf.Min(Mathf.FloorToInt(percent * sections), sections - 1);
        float u = percent * sections - current;
        Vector3 a = current == 0 ? path[0] + (path[0] - path[1]) : path[current - 1];
        Vector3 b = path[current];
        Vector3 c = path[current + 1];
        Vector3 d = current + 2 < path.Length ? path[current + 2] : c + (c - b);
        return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u)
            + (2f * a - 5f * b + 4f * c - d) * (u * u)
            + (-a + c) * u
            + 2f * b);
    }

    // The curve's length; percents (when given) gets, for each point, the share of the length from
    // the start to that point.
    public static float PathLength(Vector3[] path, float[] percents)
    {
        const int StepsPerSection = 20;
        int sections = path.Length - 1;
        float length = 0f;
        var toPoint = new float[path.Length];
        Vector3 previous = PointOnPath(path, 0f);
        for (int i = 1; i <= sections * StepsPerSection; i++)
        {
            Vector3 point = PointOnPath(path, (float)i / (sections * StepsPerSection));
            length += Vector3.Distance(previous, point);
            previous = point;
            if (i % StepsPerSection == 0)
            {
                toPoint[i / StepsPerSection] = length;
            }
        }
        if (percents != null)
        {
            for (int i = 0; i < path.Length && i < percents.Length; i++)
            {
                percents[i] = length > 0f ? toPoint[i] / length : 0f;
            }
        }
        return length;
    }
}
