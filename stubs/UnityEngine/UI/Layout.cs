// Stands in for UnityEngine.UI's layout components that src uses (VerticalLayoutGroup, ContentSizeFitter):
// they keep their settings; no layout pass runs.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class VerticalLayoutGroup : UIBehaviour
    {
        [SerializeField] private float m_Spacing;

        protected VerticalLayoutGroup() { }

        public float spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        protected ContentSizeFitter() { }
    }
}
