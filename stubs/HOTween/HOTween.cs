// Stands in for HOTween (Holoville.HOTween, Holoville.HOTween.Core): files of src/ import both and
// take nothing from them, so the namespaces only have to exist; a namespace exists in C# through a
// type in it, here an internal one, which adds no public name.
namespace Holoville.HOTween
{
    internal static class NamespaceMarker { }
}

namespace Holoville.HOTween.Core
{
    internal static class NamespaceMarker { }
}
