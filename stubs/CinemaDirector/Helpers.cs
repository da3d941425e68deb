// Stands in for Cinema Director's CinemaDirector.Helpers: items that can put back what they changed
// (IRevertable), the record of one change (RevertInfo: a method to call or a property to set on an
// object, with the value from before) and when to put it back (RevertMode).
using System.Reflection;
using UnityEngine;

namespace CinemaDirector
{
    public enum RevertMode
    {
        Revert,
        Finalize,
        None
    }
}

namespace CinemaDirector.Helpers
{
    public interface IRevertable
    {
        RevertMode EditorRevertMode { get; set; }

        RevertMode RuntimeRevertMode { get; set; }

        RevertInfo[] CacheState();
    }

    public class RevertInfo
    {
        public RevertInfo(MonoBehaviour monoBehaviour, object obj, string memberName, object value)
        {
            MonoBehaviour = monoBehaviour;
            Instance = obj;
            MemberName = memberName;
            Value = value;
        }

        public MonoBehaviour MonoBehaviour { get; private set; }

        public object Instance { get; private set; }

        public string MemberName { get; private set; }

        public object Value { get; private set; }

        // Calls the method with the old value, or sets the property or field back to it.
        public void Revert()
        {
            if (Instance == null || Instance is Object && (Object)Instance == null)
            {
                return;
            }
            const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            System.Type type = Instance.GetType();
            PropertyInfo property = type.GetProperty(MemberName, Flags);
            if (property != null)
            {
                property.SetValue(Instance, Value, null);
                return;
            }
            FieldInfo field = type.GetField(MemberName, Flags);
            if (field != null)
            {
                field.SetValue(Instance, Value);
                return;
            }
            MethodInfo method = type.GetMethod(MemberName, Flags, null, new[] { Value.GetType() }, null);
            if (method != null)
            {
                method.Invoke(Instance, new[] { Value });
            }
        }
    }
}
