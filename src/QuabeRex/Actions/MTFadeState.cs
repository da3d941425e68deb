using UnityEngine;
using UnityEngine.UI;

namespace QuabeRex.Actions
{
    /// <summary>
    /// A fade's run: each faded part goes evenly from its own alpha at the start to the end alpha.
    /// A CanvasGroup on the object fades the whole group, so then nothing else is touched.
    /// </summary>
    public class MTFadeState : MTFiniteTimeActionState
    {
        private readonly float _end;
        private readonly CanvasGroup _group;
        private readonly float _groupStart;
        private readonly Graphic[] _graphics;
        private readonly float[] _graphicStarts;
        private readonly SpriteRenderer[] _sprites;
        private readonly float[] _spriteStarts;
        private readonly MTSpineFadeState _skeletons;

        public MTFadeState(MTFiniteTimeAction action, GameObject target, float end)
            : base(action, target)
        {
            _end = end;
            _group = target.GetComponent<CanvasGroup>();
            if (_group != null)
            {
                _groupStart = _group.alpha;
                return;
            }
            _graphics = target.GetComponentsInChildren<Graphic>();
            _graphicStarts = new float[_graphics.Length];
            for (int i = 0; i < _graphics.Length; i++)
            {
                _graphicStarts[i] = _graphics[i].color.a;
            }
            _sprites = target.GetComponentsInChildren<SpriteRenderer>();
            _spriteStarts = new float[_sprites.Length];
            for (int i = 0; i < _sprites.Length; i++)
            {
                _spriteStarts[i] = _sprites[i].color.a;
            }
            _skeletons = new MTSpineFadeState(action, target, end);
        }

        public override void Update(float time)
        {
            if (_group != null)
            {
                _group.alpha = Mathf.Lerp(_groupStart, _end, time);
                return;
            }
            for (int i = 0; i < _graphics.Length; i++)
            {
                Color color = _graphics[i].color;
                color.a = Mathf.Lerp(_graphicStarts[i], _end, time);
                _graphics[i].color = color;
            }
            for (int i = 0; i < _sprites.Length; i++)
            {
                Color color = _sprites[i].color;
                color.a = Mathf.Lerp(_spriteStarts[i], _end, time);
                _sprites[i].color = color;
            }
            _skeletons.Update(time);
        }
    }
}
