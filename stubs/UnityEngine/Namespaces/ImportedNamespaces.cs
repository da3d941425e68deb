// Stand-in for three UnityEngine namespaces that files of src/ import and take nothing from:
// UnityEngine.Assertions, UnityEngine.SocialPlatforms and UnityEngine.Stores.
// No code calls assertions, a social platform or a store service, so each namespace only has to exist; a
// namespace exists in C# through a type in it, here an internal one, which adds no public name.
namespace UnityEngine.Assertions
{
    internal static class NamespaceMarker { }
}

namespace UnityEngine.SocialPlatforms
{
    internal static class NamespaceMarker { }
}

namespace UnityEngine.Stores
{
    internal static class NamespaceMarker { }
}
