/*
 * Raycaster whose sort priority comes from the Canvas's sortingOrder for screen-space canvases.
 * The Canvas is fetched from the same GameObject once and cached.
 */
using UnityEngine;
using UnityEngine.UI;

public class MTGraphicRaycaster : GraphicRaycaster {


    private Canvas _canvas;
    public Canvas Canvas
    {
        get
        {
            if (_canvas == null)
            {
                _canvas = base.GetComponent<Canvas>();
            }
            return _canvas;
        }
    }
    /// <summary>
    /// A world-space canvas or a missing Canvas falls back to the base priority.
    /// </summary>
    public override int sortOrderPriority
    {
        get
        {
            if (Canvas != null)
            {
                if (Canvas.renderMode == RenderMode.ScreenSpaceOverlay ||
                    Canvas.renderMode == RenderMode.ScreenSpaceCamera)
                {
                    return Canvas.sortingOrder;
                }
                
            }
            return base.sortOrderPriority;
        }
    }
}
