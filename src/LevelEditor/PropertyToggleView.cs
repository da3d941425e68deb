/*
 * Labels a toggle and sets its state; unlike the sibling views, Awake looks for the Toggle on this
 * object itself and for the Text anywhere beneath it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor {
	public class PropertyToggleView : MonoBehaviour
	{
		[Header("View")]
		[Tooltip("defalut the Toggle component of the child named 'Toggle'")]
		public Toggle toggle;
		[Tooltip("defalut the Text component of the child named 'Text'")]
		public Text text;

		private void Awake() {
			if(toggle == null) {
				toggle = this.gameObject.GetComponent<Toggle>();
			}
			if(text == null) {
				text = this.gameObject.GetComponentInChildren<Text>();
			}
		}

		public void SetView(string name, bool isOn, Toggle.ToggleEvent onValueChanged = null) {
			this.text.text = name;
			toggle.isOn = isOn;
			if(onValueChanged != null) {
				// A non-null event replaces the toggle's whole ToggleEvent, dropping its earlier
				// listeners; null keeps the current one.
				toggle.onValueChanged = onValueChanged;
			}
		}
	}
}
