// The stand-in's UI hit test (internal), shared by GraphicRaycaster and the host's input: a graphic is hit
// when it is active and enabled, a raycast target, not under a CanvasGroup that blocks raycasts, and the
// screen point falls in its RectTransform's rect through its canvas's camera (the root canvas is laid over
// the screen first). Topmost first: overlay canvases over the others, then the higher canvas sorting order,
// then the later object in hierarchy order.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    internal static class UIHitTest
    {
        public static void Raycast(IEnumerable<Graphic> graphics, Vector2 screenPoint, BaseRaycaster module, List<RaycastResult> results)
        {
            int depth = 0;
            foreach (Graphic graphic in graphics)
            {
                depth++;
                if (!graphic.isActiveAndEnabled || !graphic.raycastTarget || BlockedByGroup(graphic.transform)) continue;
                RectTransform rect = graphic.rectTransform;
                Canvas canvas = graphic.canvas;
                if (rect == null || canvas == null) continue;
                Canvas root = canvas.rootCanvas;
                root.FitToScreen();
                Camera camera = canvas.eventCamera;
                if (!RectTransformUtility.RectangleContainsScreenPoint(rect, screenPoint, camera)) continue;
                results.Add(new RaycastResult
                {
                    gameObject = graphic.gameObject,
                    module = module != null ? module : graphic.GetComponentInParent<BaseRaycaster>(),
                    depth = depth,
                    sortingOrder = SortingCanvas(canvas).sortingOrder,
                    eventCamera = camera,
                    overlay = root.renderMode == RenderMode.ScreenSpaceOverlay,
                    hierarchyOrder = HierarchyOrder(graphic.transform)
                });
            }
        }

        /// <summary>Every active UI graphic under the point, topmost first.</summary>
        public static List<RaycastResult> RaycastEverything(Vector2 screenPoint)
        {
            List<RaycastResult> results = new List<RaycastResult>();
            Raycast(Object.FindObjectsOfType<Graphic>(), screenPoint, null, results);
            Sort(results);
            return results;
        }

        public static void Sort(List<RaycastResult> results)
        {
            results.Sort(Compare);
        }

        private static int Compare(RaycastResult a, RaycastResult b)
        {
            if (a.overlay != b.overlay) return a.overlay ? -1 : 1;
            if (a.module != null && b.module != null && a.module != b.module && a.module.sortOrderPriority != b.module.sortOrderPriority)
                return b.module.sortOrderPriority.CompareTo(a.module.sortOrderPriority);
            if (a.sortingOrder != b.sortingOrder) return b.sortingOrder.CompareTo(a.sortingOrder);
            int[] x = a.hierarchyOrder, y = b.hierarchyOrder;
            for (int i = 0; i < x.Length && i < y.Length; i++)
                if (x[i] != y[i]) return y[i].CompareTo(x[i]);
            return y.Length.CompareTo(x.Length);
        }

        private static bool BlockedByGroup(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                    if (group.enabled && !group.blocksRaycasts) return true;
            }
            return false;
        }

        /// <summary>The canvas whose sorting order places this one: the nearest that overrides sorting, else the root.</summary>
        private static Canvas SortingCanvas(Canvas canvas)
        {
            for (Transform t = canvas.transform; t != null; t = t.parent)
            {
                Canvas c = t.GetComponent<Canvas>();
                if (c != null && c.enabled && c.overrideSorting) return c;
            }
            return canvas.rootCanvas;
        }

        private static int[] HierarchyOrder(Transform t)
        {
            List<int> order = new List<int>();
            for (; t != null; t = t.parent) order.Insert(0, t.GetSiblingIndex());
            return order.ToArray();
        }
    }
}
