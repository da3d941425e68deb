using System;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Calls a function with the argument given here, once, when its turn comes.
    /// </summary>
    public class MTCallFuncO : MTCallFunc
    {
        private readonly Action<object> _func;
        private readonly object _arg;

        public MTCallFuncO(Action<object> func, object arg)
            : base(null)
        {
            _func = func;
            _arg = arg;
        }

        protected internal override void Call()
        {
            if (_func != null)
            {
                _func(_arg);
            }
        }
    }
}
