// Stands in for UnityEngine.UI.CanvasScaler in its scale-with-screen-size mode: the canvas's scale follows
// the screen against the reference resolution, matched on width, height or between (logarithmically); each
// frame it lays its canvas over the screen at that scale.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] private Vector2 m_ReferenceResolution = new Vector2(800, 600);
        [SerializeField] private float m_MatchWidthOrHeight;

        protected CanvasScaler() { }

        public Vector2 referenceResolution
        {
            get { return m_ReferenceResolution; }
            set { m_ReferenceResolution = value; }
        }

        public float matchWidthOrHeight
        {
            get { return m_MatchWidthOrHeight; }
            set { m_MatchWidthOrHeight = value; }
        }

        protected virtual void Update()
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas != null) canvas.FitToScreen();
        }

        internal float ScaleFor(float screenWidth, float screenHeight)
        {
            if (m_ReferenceResolution.x <= 0 || m_ReferenceResolution.y <= 0) return 1f;
            float logWidth = Mathf.Log(screenWidth / m_ReferenceResolution.x, 2);
            float logHeight = Mathf.Log(screenHeight / m_ReferenceResolution.y, 2);
            return Mathf.Pow(2, Mathf.Lerp(logWidth, logHeight, m_MatchWidthOrHeight));
        }
    }
}
