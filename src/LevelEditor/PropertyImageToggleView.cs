/*
 * Toggle that shows a sprite. Awake falls back to the Toggle on this object and the first Image
 * from GetComponentInChildren, which checks the object itself before its children. SetView sets
 * the sprite with preserved aspect, then isOn, and only afterwards replaces the listener, so any
 * earlier listener receives this isOn change.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor
{
    public class PropertyImageToggleView : MonoBehaviour
    {
        [Header("View")]
        [Tooltip("defalut the Toggle component of the child named 'Toggle'")]
        public Toggle toggle;
        [Tooltip("defalut the Text component of the child named 'Image'")]
        public Image image;

        private void Awake()
        {
            if (this.toggle == null)
            {
                this.toggle = this.gameObject.GetComponent<Toggle>();
            }
            if (this.image == null)
            {
                this.image = this.gameObject.GetComponentInChildren<Image>();
            }
        }

        public void SetView(Sprite sprite, bool isOn, Toggle.ToggleEvent onValueChanged = null)
        {
            this.image.preserveAspect = true;
            this.image.sprite = sprite;
            this.toggle.isOn = isOn;
            if (onValueChanged != null)
            {
                this.toggle.onValueChanged = onValueChanged;
            }
        }
    }
}
