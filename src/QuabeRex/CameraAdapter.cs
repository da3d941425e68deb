using UnityEngine;

namespace QuabeRex
{
    /// <summary>
    /// Fits the orthographic camera it sits on to the screen: the design view (designWidth x
    /// designHeight pixels at pixelsPerUnit) stays whole, so a narrower screen sees more height.
    /// cameraSize is the view in world units after the fit.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class CameraAdapter : MonoBehaviour
    {
        public float designWidth = 1920;
        public float designHeight = 1080;
        public float pixelsPerUnit = 100;

        private Rect _cameraSize;

        /// <summary>Orthographic size of the design view.</summary>
        public float designCameraSize
        {
            get { return designHeight / pixelsPerUnit * 0.5f; }
        }

        /// <summary>The fitted view in world units (width, height).</summary>
        public Rect cameraSize
        {
            get { return _cameraSize; }
        }

        void Awake()
        {
            Adapt();
        }

        private void Adapt()
        {
            Camera cam = GetComponent<Camera>();
            float screenAspect = Screen.height > 0 ? (float)Screen.width / Screen.height : designWidth / designHeight;
            float size = designCameraSize;
            if (screenAspect < designWidth / designHeight)
            {
                // Narrower than the design: keep the design width, show more height.
                size = designWidth / pixelsPerUnit * 0.5f / screenAspect;
            }
            cam.orthographicSize = size;
            _cameraSize = new Rect(0f, 0f, size * 2f * screenAspect, size * 2f);
        }

        /// <summary>How much larger the fitted view is than the design view.</summary>
        public float cameraScales()
        {
            return designCameraSize > 0f ? _cameraSize.height * 0.5f / designCameraSize : 0f;
        }
    }
}
