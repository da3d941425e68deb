// Stands in for DOTween (DG.Tweening): files of src/ import DG.Tweening and take nothing from it, so
// the namespace only has to exist; a namespace exists in C# through a type in it, here an internal
// one, which adds no public name.
namespace DG.Tweening
{
    internal static class NamespaceMarker { }
}
