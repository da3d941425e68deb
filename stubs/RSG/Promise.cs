// Stands in for RSG promises (the C# promise library): files of src/ import RSG and take nothing
// from it, so the namespace only has to exist; a namespace exists in C# through a type in it, here
// an internal one, which adds no public name.
namespace RSG
{
    internal static class NamespaceMarker { }
}
