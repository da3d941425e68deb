// Stands in for UnityEngine.UI.GraphicRaycaster: it finds the graphics of its canvas under a screen point
// (those beneath it that no nearer raycaster claims) with the stand-in's UI hit test.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : BaseRaycaster
    {
        protected GraphicRaycaster() { }

        internal override Camera eventCamera
        {
            get
            {
                Canvas canvas = GetComponent<Canvas>();
                return canvas == null ? null : canvas.eventCamera;
            }
        }

        /// <summary>An overlay canvas ranks by its sorting order; other canvases by their camera.</summary>
        public override int sortOrderPriority
        {
            get
            {
                Canvas canvas = GetComponent<Canvas>();
                if (canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay) return canvas.sortingOrder;
                return base.sortOrderPriority;
            }
        }

        internal override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            List<Graphic> own = new List<Graphic>();
            foreach (Graphic graphic in GetComponentsInChildren<Graphic>())
                if (graphic.GetComponentInParent<BaseRaycaster>() == this) own.Add(graphic);
            UIHitTest.Raycast(own, eventData.position, this, resultAppendList);
        }
    }
}
