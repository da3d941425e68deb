/*
 * Shows a section heading with an optional icon. Awake falls back to the first direct child with a
 * Text and the first with an Image. SetView frames the name with dashes, so "Layers" shows as
 * "----- Layers -----", and hides the icon when the sprite is null.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor {
	public class PropertyTitleView : MonoBehaviour
	{
		[Header("View")]
		[Tooltip("defalut the Text component of the child named 'Text'")]
		public Text text;
		public Image icon;

		private void Awake() {
			if(text == null) {
				for(int i = 0, count = this.transform.childCount; i < count; i++) {
					var go = this.transform.GetChild(i).gameObject;
					text = go.GetComponent<Text>();
					if(text != null) {
						break;
					}
				}
			}
			if(icon == null) {
				for(int i = 0, count = this.transform.childCount; i < count; i++) {
					var go = this.transform.GetChild(i).gameObject;
					icon = go.GetComponent<Image>();
					if(icon != null) {
						break;
					}
				}
			}
		}

		public void SetView(string name, Sprite iconSprite = null) {
			this.text.text = $"----- {name} -----";
			this.icon.sprite = iconSprite;
			this.icon.gameObject.SetActive(iconSprite != null);
		}
	}
}
