// Stands in for RSG promises (the C# promise library): IPromise, Promise and their generic forms
// with Resolve, Reject, Then, Catch and Done. A handler added after settling runs at once. The files
// of src/ that import RSG call nothing of it.
using System;
using System.Collections.Generic;

namespace RSG
{
    public enum PromiseState
    {
        Pending,
        Rejected,
        Resolved
    }

    public interface IPromise
    {
        IPromise Then(Action onResolved);
        IPromise Catch(Action<Exception> onRejected);
        void Done();
    }

    public interface IPromise<T>
    {
        IPromise Then(Action<T> onResolved);
        IPromise<TConvert> Then<TConvert>(Func<T, TConvert> transform);
        IPromise<T> Catch(Action<Exception> onRejected);
        void Done();
    }

    public class Promise : IPromise
    {
        readonly Promise<object> _inner = new Promise<object>();

        public PromiseState CurState { get { return _inner.CurState; } }

        public static IPromise Resolved()
        {
            var promise = new Promise();
            promise.Resolve();
            return promise;
        }

        public void Resolve()
        {
            _inner.Resolve(null);
        }

        public void Reject(Exception ex)
        {
            _inner.Reject(ex);
        }

        public IPromise Then(Action onResolved)
        {
            return _inner.Then(v => onResolved());
        }

        public IPromise Catch(Action<Exception> onRejected)
        {
            var result = new Promise();
            _inner.Subscribe(v => result.Resolve(), ex =>
            {
                onRejected(ex);
                result.Resolve();
            });
            return result;
        }

        public void Done()
        {
            _inner.Done();
        }
    }

    public class Promise<T> : IPromise<T>
    {
        readonly List<Action> _waiting = new List<Action>();
        T _value;
        Exception _error;

        public PromiseState CurState { get; private set; }

        public void Resolve(T value)
        {
            if (CurState != PromiseState.Pending)
            {
                throw new InvalidOperationException("Promise already settled: " + CurState);
            }
            _value = value;
            CurState = PromiseState.Resolved;
            Flush();
        }

        public void Reject(Exception ex)
        {
            if (CurState != PromiseState.Pending)
            {
                throw new InvalidOperationException("Promise already settled: " + CurState);
            }
            _error = ex;
            CurState = PromiseState.Rejected;
            Flush();
        }

        internal void Subscribe(Action<T> onResolved, Action<Exception> onRejected)
        {
            Action run = () =>
            {
                if (CurState == PromiseState.Resolved)
                {
                    onResolved(_value);
                }
                else
                {
                    onRejected(_error);
                }
            };
            if (CurState == PromiseState.Pending)
            {
                _waiting.Add(run);
            }
            else
            {
                run();
            }
        }

        public IPromise Then(Action<T> onResolved)
        {
            var result = new Promise();
            Subscribe(v =>
            {
                try
                {
                    onResolved(v);
                }
                catch (Exception ex)
                {
                    result.Reject(ex);
                    return;
                }
                result.Resolve();
            }, result.Reject);
            return result;
        }

        public IPromise<TConvert> Then<TConvert>(Func<T, TConvert> transform)
        {
            var result = new Promise<TConvert>();
            Subscribe(v =>
            {
                TConvert converted;
                try
                {
                    converted = transform(v);
                }
                catch (Exception ex)
                {
                    result.Reject(ex);
                    return;
                }
                result.Resolve(converted);
            }, result.Reject);
            return result;
        }

        public IPromise<T> Catch(Action<Exception> onRejected)
        {
            var result = new Promise<T>();
            Subscribe(result.Resolve, ex =>
            {
                onRejected(ex);
                result.Resolve(default(T));
            });
            return result;
        }

        // Ends the chain: a rejection that nothing caught is thrown.
        public void Done()
        {
            Subscribe(v => { }, ex => { throw ex; });
        }

        void Flush()
        {
            var waiting = _waiting.ToArray();
            _waiting.Clear();
            foreach (var run in waiting)
            {
                run();
            }
        }
    }
}
