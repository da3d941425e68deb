/*
 * Shows one prop slot in the editor UI. FreshView first clears the Image on Element; for any type
 * other than None it then passes the "Props/<type>" path to addObject under that element. Update
 * calls propertyChanged every frame, in edit mode too, and it refreshes only when isSelected
 * reports true.
 */
using UnityEngine;
using QuabeRex.Utils;
using UnityEngine.UI;

namespace EditorTool
{
    [ExecuteInEditMode]
    public class EditorPropView : MonoBehaviour
    {
        public Transform Element;
        public PropsType type;
        private const int EDITOR_LOCK = 16;

        public void FreshView()
        {
            if (type != PropsType.None)
            {
                removeObject(Element);
                string typeS = type.ToString();
                string url = "Props/" + typeS;
                addObject(Element, url);
            }
            else
            {
                removeObject(Element);
            }
        }

        private GameObject addObject(Transform parent, string url)
        {
            return null;
        }

        private void removeObject(Transform remove)
        {
            if (remove)
            {
                // Element must carry an Image. Clearing removes its sprite and applies a
                // translucent dark blue tint.
                Image field = remove.GetComponent<Image>();
                field.sprite = null;
                field.color = new Color(0.0f, 0.0f, 0.3f, 0.3f);
            }
        }

        void Update()
        {
            propertyChanged();
        }

        public void propertyChanged()
        {
            if (!isSelected())
                return;
            FreshView();
        }

        private bool isSelected()
        {
            return false;
        }
    }
}
