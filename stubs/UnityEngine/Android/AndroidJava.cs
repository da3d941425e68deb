// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass off Android: no Java runs. Objects can be made,
// a call does nothing and returns the type's default, and a static field of object type reads as a blank Java
// object (so calls on it return defaults in turn): an Android-only branch finds nothing and goes on.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string m_ClassName;

        public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; }

        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return Blank<T>(m_ClassName + "." + methodName); }
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return Blank<T>(m_ClassName + "." + methodName); }
        public T Get<T>(string fieldName) { return Blank<T>(m_ClassName + "." + fieldName); }
        public T GetStatic<T>(string fieldName) { return Blank<T>(m_ClassName + "." + fieldName); }
        public void Set<T>(string fieldName, T val) { }
        public void SetStatic<T>(string fieldName, T val) { }

        static T Blank<T>(string className)
        {
            if (typeof(T) == typeof(AndroidJavaClass)) return (T)(object)new AndroidJavaClass(className);
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(className);
            return default(T);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
