// Part of the UI stand-in (internal): the blank child that stands for a part of a UI control that the missing
// prefab would have held (a scroll view's content, an input field's placeholder, a dropdown's caption), made
// the first time the code reads that part, as the engine stand-in does for the game's own unset fields.
namespace UnityEngine.UI
{
    internal static class BlankPart
    {
        public static T Make<T>(Component owner, string name) where T : Component
        {
            GameObject child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent(owner.transform, false);
            return typeof(T) == typeof(RectTransform) ? (T)(Component)child.transform : child.AddComponent<T>();
        }
    }
}
