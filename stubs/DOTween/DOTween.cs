// Stands in for DOTween (DG.Tweening): DOTween.To and DOTween.Sequence make tweens that a hidden
// runner object moves on the frame loop (Update, by Time.deltaTime), with ease, delay, loops and
// callbacks. src/ imports DG.Tweening and calls nothing of it, so only this core is written.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate T DOGetter<T>();

    public delegate void DOSetter<T>(T value);

    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        InOutQuad
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public static class DOTween
    {
        internal static readonly List<Tween> Active = new List<Tween>();
        static DOTweenRunner _runner;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            var tweener = new Tweener(getter, setter, endValue, duration);
            Add(tweener);
            return tweener;
        }

        public static Sequence Sequence()
        {
            var sequence = new Sequence();
            Add(sequence);
            return sequence;
        }

        public static void KillAll()
        {
            foreach (Tween tween in Active.ToArray())
            {
                tween.Kill();
            }
        }

        internal static void Add(Tween tween)
        {
            if (_runner == null)
            {
                var go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<DOTweenRunner>();
            }
            Active.Add(tween);
        }

        internal static void Step(float delta)
        {
            foreach (Tween tween in Active.ToArray())
            {
                if (tween.IsActive() && tween.IsPlaying())
                {
                    tween.Advance(delta);
                }
            }
        }
    }

    internal class DOTweenRunner : MonoBehaviour
    {
        void Update()
        {
            DOTween.Step(Time.deltaTime);
        }
    }

    public abstract class Tween
    {
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal TweenCallback onUpdate;
        float _delayLeft = -1f;
        float _elapsed;
        int _completedLoops;
        bool _playing = true;
        bool _killed;

        public abstract float Duration();

        public bool IsActive()
        {
            return !_killed;
        }

        public bool IsPlaying()
        {
            return _playing && !_killed;
        }

        public void Play()
        {
            _playing = true;
        }

        public void Pause()
        {
            _playing = false;
        }

        public void Kill(bool complete = false)
        {
            if (_killed)
            {
                return;
            }
            if (complete)
            {
                Goto(Duration());
                if (onComplete != null)
                {
                    onComplete();
                }
            }
            _killed = true;
            DOTween.Active.Remove(this);
        }

        // Moves the tween on by delta seconds: the delay first, then its loops.
        internal void Advance(float delta)
        {
            if (_delayLeft < 0f)
            {
                _delayLeft = delay;
            }
            if (_delayLeft > 0f)
            {
                _delayLeft -= delta;
                if (_delayLeft > 0f)
                {
                    return;
                }
                delta = -_delayLeft;
                _delayLeft = 0f;
            }
            float duration = Duration();
            _elapsed += delta;
            while (true)
            {
                bool backwards = loopType == LoopType.Yoyo && _completedLoops % 2 == 1;
                if (duration > 0f && _elapsed < duration)
                {
                    Goto(backwards ? duration - _elapsed : _elapsed);
                    Updated();
                    return;
                }
                Goto(backwards ? 0f : duration);
                Updated();
                _completedLoops++;
                if (loops >= 0 && _completedLoops >= loops)
                {
                    _killed = true;
                    DOTween.Active.Remove(this);
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                    return;
                }
                _elapsed = duration > 0f ? _elapsed - duration : 0f;
                if (duration <= 0f)
                {
                    return;
                }
            }
        }

        void Updated()
        {
            if (onUpdate != null)
            {
                onUpdate();
            }
        }

        // Puts the tween at time t (0..Duration) of one loop.
        internal abstract void Goto(float t);

        // Penner's easing equations, on a 0..1 time.
        internal static float Eased(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InQuad:
                    return t * t;
                case Ease.OutQuad:
                    return -t * (t - 2f);
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                default:
                    return t;
            }
        }
    }

    public class Tweener : Tween
    {
        readonly DOGetter<float> _getter;
        readonly DOSetter<float> _setter;
        readonly float _endValue;
        readonly float _duration;
        bool _started;
        float _startValue;

        internal Tweener(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            _getter = getter;
            _setter = setter;
            _endValue = endValue;
            _duration = duration;
        }

        public override float Duration()
        {
            return _duration;
        }

        internal override void Goto(float t)
        {
            if (!_started)
            {
                _startValue = _getter();
                _started = true;
            }
            float f = _duration <= 0f ? 1f : Eased(ease, Mathf.Clamp01(t / _duration));
            _setter(_startValue + (_endValue - _startValue) * f);
        }
    }

    // A sequence places its tweens one after another (or at a position) on its own time line; a
    // nested tween is put at its place on that line (its own delay counted, its loops not).
    public class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> _items = new List<KeyValuePair<float, Tween>>();
        readonly List<KeyValuePair<float, TweenCallback>> _callbacks = new List<KeyValuePair<float, TweenCallback>>();
        float _end;
        float _position;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        public override float Duration()
        {
            return _end;
        }

        public Sequence Append(Tween tween)
        {
            return Insert(_end, tween);
        }

        public Sequence Insert(float atPosition, Tween tween)
        {
            DOTween.Active.Remove(tween);
            _items.Add(new KeyValuePair<float, Tween>(atPosition, tween));
            _end = Mathf.Max(_end, atPosition + tween.delay + tween.Duration());
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            _end += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            _callbacks.Add(new KeyValuePair<float, TweenCallback>(_end, callback));
            return this;
        }

        internal override void Goto(float t)
        {
            float from = _position;
            bool restarted = t < from;
            _position = t;
            foreach (KeyValuePair<float, Tween> item in _items)
            {
                float local = t - item.Key - item.Value.delay;
                if (local >= 0f)
                {
                    item.Value.Goto(Mathf.Min(local, item.Value.Duration()));
                }
            }
            foreach (KeyValuePair<float, TweenCallback> callback in _callbacks)
            {
                if (callback.Key <= t && (callback.Key > from || restarted || from == 0f && callback.Key == 0f))
                {
                    callback.Value();
                }
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        // loops -1 repeats for ever.
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }
    }
}
