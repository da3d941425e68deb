// Stands in for the part of UnityEngine.EventSystems.ExecuteEvents that the host's input needs (internal):
// an event goes to the components of one object that handle it, and the object that gets it is the first
// one, going up from where the pointer is, that has an enabled handler.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    internal static class ExecuteEvents
    {
        private static List<T> Handlers<T>(GameObject target) where T : class, IEventSystemHandler
        {
            List<T> handlers = new List<T>();
            if (target == null || !target.activeInHierarchy) return handlers;
            foreach (Component component in target.GetComponents<Component>())
            {
                T handler = component as T;
                if (handler == null) continue;
                Behaviour behaviour = component as Behaviour;
                if (behaviour != null && !behaviour.isActiveAndEnabled) continue;
                handlers.Add(handler);
            }
            return handlers;
        }

        /// <summary>Calls the handlers of the object; true if it had any.</summary>
        public static bool Execute<T>(GameObject target, Action<T> call) where T : class, IEventSystemHandler
        {
            List<T> handlers = Handlers<T>(target);
            foreach (T handler in handlers) call(handler);
            return handlers.Count > 0;
        }

        /// <summary>The object itself or its nearest parent that has an enabled handler of T; null if none.</summary>
        public static GameObject GetEventHandler<T>(GameObject root) where T : class, IEventSystemHandler
        {
            for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }

        /// <summary>Sends the event to GetEventHandler's object; returns that object, or null if none had a handler.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, Action<T> call) where T : class, IEventSystemHandler
        {
            GameObject target = GetEventHandler<T>(root);
            if (target != null) Execute(target, call);
            return target;
        }
    }
}
