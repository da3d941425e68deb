/*
 * Runs one labelled text or integer field in the property panel. Values set from code (SetView,
 * numberValue, stringValue) and values the user finishes typing both go through SetInputValue. It
 * cleans up integers, writes the text back into the field, and raises onValueChanged only when the
 * stored string changes. Awake must have found the field and the label before anything else is
 * called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor {
	public class PropertyInputView : MonoBehaviour
	{
		[Header("View")]
		[Tooltip("defalut the InputField component of the child named 'InputField'")]
		public InputField inputField;
		[Tooltip("defalut the Text component of the child named 'Text'")]
		public Text text;

		public System.Action<string> onValueChanged;

		/// <summary>
		/// Updated only while the field is in IntegerNumber mode; in Standard mode it keeps its
		/// last value.
		/// </summary>
		private int _numberValue;
		private string _stringValue = string.Empty;

		public int numberValue {
			get {
				return _numberValue;
			}
			set {
				SetInputValue(value.ToString());
			}
		}

		public string stringValue {
			get {
				return _stringValue;
			}
			set {
				SetInputValue(value);
			}
		}

		/// <summary>
		/// Falls back to the first direct child that has an InputField, then to the first that has
		/// a Text; the object's own components are not searched.
		/// </summary>
		private void Awake() {
			if(inputField == null) {
				for(int i = 0, count = this.transform.childCount; i < count; i++) {
					var go = this.transform.GetChild(i).gameObject;
					inputField = go.GetComponent<InputField>();
					if(inputField != null) {
						break;
					}
				}
			}
			if(text == null) {
				for(int i = 0, count = this.transform.childCount; i < count; i++) {
					var go = this.transform.GetChild(i).gameObject;
					text = go.GetComponent<Text>();
					if(text != null) {
						break;
					}
				}
			}

			this.inputField.onEndEdit.AddListener((string value) => {
				SetInputValue(inputField.text);
			});
		}

		public void SetView(string name, string value, bool numberOnly = false, System.Action<string> onValueChanged = null) {
			// The callback is cleared first, so the initial value reaches neither the old listener
			// nor the new one.
			this.onValueChanged = null;
			this.text.text = name;
			if(numberOnly) {
				this.inputField.contentType = InputField.ContentType.IntegerNumber;
			} else {
				this.inputField.contentType = InputField.ContentType.Standard;
			}
			this.SetInputValue(value);
			this.onValueChanged = onValueChanged;
		}

		public void SetPlaceholderText(string text) {
			var placeholder = inputField.placeholder.GetComponent<Text>();
			if(placeholder != null) {
				placeholder.text = text;
			}
		}

		public void SetInputValue(string value) {
			if(this.inputField.contentType == InputField.ContentType.IntegerNumber) {
				if(string.IsNullOrEmpty(value)) {
					_numberValue = 0;
				} else {
					// TryParse leaves 0 when it fails, so a lone "-" becomes "0", and "007"
					// becomes "7".
					int.TryParse(value, out _numberValue);
				}
				value = _numberValue.ToString();
			}
				
			// Since _stringValue starts empty, setting an empty string first does nothing.
			if(value != _stringValue) {
				_stringValue = value;
				this.inputField.text = _stringValue;
				if(onValueChanged != null){
					onValueChanged(_stringValue);
				}
			}
		}
	}
}
