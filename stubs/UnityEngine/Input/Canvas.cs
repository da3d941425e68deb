// Stands in for UnityEngine.Canvas, CanvasGroup, CanvasRenderer, RenderMode: nothing is drawn; a root canvas
// in a screen-space mode lays its own RectTransform over the screen as Unity does (sized to the screen over
// the CanvasScaler's scale, centred on it for an overlay, in front of its camera at planeDistance
// otherwise), which is what the UI hit test (EngineHost.InputFeed, EventSystem.RaycastAll) measures against.
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        /// <summary>Screen pixels a canvas unit: the CanvasScaler's on a root canvas, the root's on a nested one.</summary>
        public float scaleFactor
        {
            get
            {
                Canvas root = rootCanvas;
                if (root != this) return root.scaleFactor;
                CanvasScaler scaler = GetComponent<CanvasScaler>();
                return scaler != null && scaler.enabled ? scaler.ScaleFor(Screen.width, Screen.height) : 1f;
            }
        }

        /// <summary>The topmost canvas among this one and its parents.</summary>
        internal Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null && c.enabled) root = c;
                }
                return root;
            }
        }

        /// <summary>The camera that screen points of this canvas's UI go through; null for an overlay (screen
        /// pixels are canvas world units then).</summary>
        internal Camera eventCamera
        {
            get
            {
                Canvas root = rootCanvas;
                if (root.renderMode == RenderMode.ScreenSpaceOverlay) return null;
                if (root.renderMode == RenderMode.ScreenSpaceCamera && root.worldCamera == null) return null;
                return root.worldCamera != null ? root.worldCamera : Camera.main;
            }
        }

        /// <summary>Lays every root screen-space canvas over the screen.</summary>
        public static void ForceUpdateCanvases()
        {
            foreach (Canvas canvas in Object.FindObjectsOfType<Canvas>())
                canvas.FitToScreen();
        }

        internal void FitToScreen()
        {
            if (rootCanvas != this || renderMode == RenderMode.WorldSpace) return;
            RectTransform rt = transform as RectTransform;
            if (rt == null) return;
            Camera camera = renderMode == RenderMode.ScreenSpaceCamera ? worldCamera : null;
            float scale = scaleFactor;
            rt.anchorMin = new Vector2(0.5f, 0.5f);
            rt.anchorMax = new Vector2(0.5f, 0.5f);
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(Screen.width / scale, Screen.height / scale);
            if (camera == null)
            {
                rt.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
                rt.rotation = Quaternion.identity;
                rt.localScale = new Vector3(scale, scale, scale);
                return;
            }
            Vector3 centre = camera.ScreenToWorldPoint(new Vector3(camera.pixelWidth * 0.5f, camera.pixelHeight * 0.5f, planeDistance));
            Vector3 top = camera.ScreenToWorldPoint(new Vector3(camera.pixelWidth * 0.5f, camera.pixelHeight, planeDistance));
            float unitsPerPixel = (top - centre).magnitude * 2f / camera.pixelHeight;
            rt.position = centre;
            rt.rotation = camera.transform.rotation;
            float s = unitsPerPixel * scale;
            rt.localScale = new Vector3(s, s, s);
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
    }

    public sealed class CanvasRenderer : Component
    {
    }
}
