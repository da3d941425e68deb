// Stands in for HOTween (Holoville.HOTween): HOTween.To tweens a float field or property of an
// object by name over the frame loop (the DOTween stand-in's runner moves it), with ease, delay,
// loops and a completion callback. src/ imports Holoville.HOTween and Holoville.HOTween.Core and
// calls nothing of them, so only this core is written.
using System.Reflection;
using DG.Tweening;

namespace Holoville.HOTween.Core
{
    public abstract class ABSTweenComponent
    {
        internal DG.Tweening.Tween inner;

        public bool isComplete
        {
            get { return !inner.IsActive(); }
        }

        public void Play()
        {
            inner.Play();
        }

        public void Pause()
        {
            inner.Pause();
        }

        public void Kill()
        {
            inner.Kill();
        }
    }
}

namespace Holoville.HOTween
{
    public enum EaseType
    {
        Linear,
        EaseInQuad,
        EaseOutQuad,
        EaseInOutQuad
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public delegate void TweenDelegate();

    public class TweenParms
    {
        internal string property;
        internal float endValue;
        internal EaseType ease = EaseType.EaseOutQuad;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal TweenDelegate onComplete;

        public TweenParms Prop(string propName, float endVal)
        {
            property = propName;
            endValue = endVal;
            return this;
        }

        public TweenParms Ease(EaseType easeType)
        {
            ease = easeType;
            return this;
        }

        public TweenParms Delay(float delay)
        {
            this.delay = delay;
            return this;
        }

        public TweenParms Loops(int loops, LoopType loopType)
        {
            this.loops = loops;
            this.loopType = loopType;
            return this;
        }

        public TweenParms OnComplete(TweenDelegate function)
        {
            onComplete = function;
            return this;
        }
    }

    public class Tweener : Core.ABSTweenComponent
    {
    }

    public static class HOTween
    {
        public static Tweener To(object target, float duration, TweenParms parms)
        {
            const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            PropertyInfo property = target.GetType().GetProperty(parms.property, Flags);
            FieldInfo field = property == null ? target.GetType().GetField(parms.property, Flags) : null;
            if (property == null && field == null)
            {
                throw new System.ArgumentException("No field or property " + parms.property + " on " + target.GetType());
            }
            DG.Tweening.Tweener inner = DOTween.To(
                () => System.Convert.ToSingle(property != null ? property.GetValue(target, null) : field.GetValue(target)),
                v =>
                {
                    if (property != null)
                    {
                        property.SetValue(target, v, null);
                    }
                    else
                    {
                        field.SetValue(target, v);
                    }
                },
                parms.endValue,
                duration);
            inner.SetEase((DG.Tweening.Ease)(int)parms.ease)
                .SetDelay(parms.delay)
                .SetLoops(parms.loops, (DG.Tweening.LoopType)(int)parms.loopType);
            if (parms.onComplete != null)
            {
                TweenDelegate onComplete = parms.onComplete;
                inner.OnComplete(() => onComplete());
            }
            return new Tweener { inner = inner };
        }
    }
}
