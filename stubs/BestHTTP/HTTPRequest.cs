// Stands in for BestHTTP (the HTTP client): src/ActivityController.cs imports BestHTTP and takes
// nothing from it, so the namespace only has to exist; a namespace exists in C# through a type in
// it, here an internal one, which adds no public name.
namespace BestHTTP
{
    internal static class NamespaceMarker { }
}
