// Stands in for UnityEngine.ScriptableObject: a data object outside the scene; Awake and OnEnable run when it is made.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject o = (ScriptableObject)Activator.CreateInstance(type, true);
            FieldFiller.FillObject(o, null, 0);
            Messages.Call(o, "Awake", null);
            Messages.Call(o, "OnEnable", null);
            return o;
        }

        public static ScriptableObject CreateInstance(string className)
        {
            Type t = TypeLookup.Find(className);
            return t == null ? null : CreateInstance(t);
        }

        public void SetDirty() { }
    }
}
