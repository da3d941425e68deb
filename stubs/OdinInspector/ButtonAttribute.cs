// Stands in for Sirenix.OdinInspector (editor inspector attributes): the Button attribute. The two
// files that import the namespace put none of its attributes on their members; there is no editor.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ButtonAttribute : Attribute
    {
    }
}
