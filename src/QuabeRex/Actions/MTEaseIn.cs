using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Starts slow and speeds up: eased time is time to the power rate (rate 2: a quarter of the
    /// way at half time).
    /// </summary>
    public class MTEaseIn : MTActionEase
    {
        private readonly float _rate;

        public MTEaseIn(MTFiniteTimeAction action, float rate)
            : base(action)
        {
            _rate = rate;
        }

        protected internal override float Ease(float time)
        {
            return Mathf.Pow(time, _rate);
        }
    }
}
