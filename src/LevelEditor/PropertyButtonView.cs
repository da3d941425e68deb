/*
 * Button row that forwards clicks to a replaceable onClick delegate. Awake falls back to the
 * Button on the same object and the first Text found by GetComponentInChildren, then registers one
 * listener that reads onClick at click time, so SetView can swap the handler without
 * re-registering and a null handler makes the click do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor
{
    public class PropertyButtonView : MonoBehaviour
    {
        public Button button;
        public Text labelText;

        public System.Action onClick = null;

        private void Awake()
        {
            if (this.button == null)
            {
                this.button = this.gameObject.GetComponent<Button>();
            }
            if (this.labelText == null)
            {
                this.labelText = this.gameObject.GetComponentInChildren<Text>();
            }

            this.button.onClick.AddListener(() =>
            {
                if (this.onClick != null)
                {
                    this.onClick();
                }
            });
        }

        public void SetView(string label, System.Action onClick)
        {
            this.labelText.text = label;
            this.onClick = onClick;
        }
    }
}
