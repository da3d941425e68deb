// Stands in for Cinema Suite's CinemaSuite.Common.ReflectionHelper: a type's public instance
// property by name.
using System;
using System.Reflection;

namespace CinemaSuite.Common
{
    public static class ReflectionHelper
    {
        public static PropertyInfo GetProperty(Type type, string name)
        {
            return type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
        }
    }
}
