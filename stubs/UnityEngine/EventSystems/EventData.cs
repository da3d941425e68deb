// Stands in for UnityEngine.EventSystems' event data (BaseEventData, PointerEventData) and RaycastResult.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        internal GameObject pointerPress { get; set; }
        internal GameObject pointerDrag { get; set; }
        internal RaycastResult pointerCurrentRaycast { get; set; }
        internal RaycastResult pointerPressRaycast { get; set; }
        internal bool eligibleForClick { get; set; }
        public Vector2 position { get; set; }
        internal Vector2 delta { get; set; }
        internal Vector2 pressPosition { get; set; }
        internal bool dragging { get; set; }
        public InputButton button { get; set; }

        public Camera pressEventCamera
        {
            get { return pointerPressRaycast.eventCamera; }
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public BaseRaycaster module;
        public int depth;
        public int sortingOrder;
        /// <summary>The camera that screen points go through for the hit object's canvas (null for an overlay).</summary>
        internal Camera eventCamera;
        /// <summary>Drawn over camera canvases: the hit object's root canvas is an overlay.</summary>
        internal bool overlay;
        /// <summary>Sibling indices from the scene root down to the hit object: later in this order is drawn on top.</summary>
        internal int[] hierarchyOrder;

        public bool isValid
        {
            get { return module != null && gameObject != null; }
        }
    }
}
