using System;
using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Calls a function once, when its turn comes; it takes no time.
    /// </summary>
    public class MTCallFunc : MTFiniteTimeAction
    {
        private readonly Action _func;

        public MTCallFunc(Action func)
            : base(0f)
        {
            _func = func;
        }

        protected internal virtual void Call()
        {
            if (_func != null)
            {
                _func();
            }
        }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new MTCallFuncState(this, target);
        }
    }
}
