using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuabeRex
{
    /// <summary>
    /// Views bind to a model property by key (ModelPropKey names, or a model's own key string);
    /// OnPropChanged calls every binding of the key with the new value, in binding order.
    /// </summary>
    public static class ModelBinder
    {
        private static readonly Dictionary<string, List<Action<object>>> _bindings = new Dictionary<string, List<Action<object>>>();
        private static DelayRunner _runner;

        public static void BindProp(string key, Action<object> handler)
        {
            List<Action<object>> list;
            if (!_bindings.TryGetValue(key, out list))
            {
                list = new List<Action<object>>();
                _bindings.Add(key, list);
            }
            if (!list.Contains(handler))
            {
                list.Add(handler);
            }
        }

        public static void UnbindProp(string key, Action<object> handler)
        {
            List<Action<object>> list;
            if (_bindings.TryGetValue(key, out list))
            {
                list.Remove(handler);
            }
        }

        /// <summary>With a delay in seconds, the bindings are called that much game time later.</summary>
        public static void OnPropChanged(string key, object value = null, float delay = 0f)
        {
            if (delay > 0f)
            {
                if (_runner == null)
                {
                    GameObject go = new GameObject("ModelBinder");
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    _runner = go.AddComponent<DelayRunner>();
                }
                _runner.StartCoroutine(DelayedChange(key, value, delay));
                return;
            }
            List<Action<object>> list;
            if (_bindings.TryGetValue(key, out list))
            {
                foreach (Action<object> handler in list.ToArray())
                {
                    handler(value);
                }
            }
        }

        private static IEnumerator DelayedChange(string key, object value, float delay)
        {
            yield return new WaitForSeconds(delay);
            OnPropChanged(key, value);
        }

        private class DelayRunner : MonoBehaviour
        {
        }
    }
    /// <summary>
    /// Plain notices by key (of type T): Invoke calls every handler bound to the key, in binding
    /// order.
    /// </summary>
    public static class ModelBinder<T>
    {
        private static readonly Dictionary<T, List<Action>> _bindings = new Dictionary<T, List<Action>>();

        public static void Bind(T key, Action handler)
        {
            List<Action> list;
            if (!_bindings.TryGetValue(key, out list))
            {
                list = new List<Action>();
                _bindings.Add(key, list);
            }
            if (!list.Contains(handler))
            {
                list.Add(handler);
            }
        }

        public static void Unbind(T key, Action handler)
        {
            List<Action> list;
            if (_bindings.TryGetValue(key, out list))
            {
                list.Remove(handler);
            }
        }

        public static void Invoke(T key)
        {
            List<Action> list;
            if (_bindings.TryGetValue(key, out list))
            {
                foreach (Action handler in list.ToArray())
                {
                    handler();
                }
            }
        }
    }
}
