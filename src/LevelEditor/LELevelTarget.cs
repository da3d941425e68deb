/*
 * Keeps one level target's type, subtype, color and amount in step with an optional icon and
 * amount field: UpdateView pushes the state to the UI, and OnInputAmountEndEdit reads the typed
 * amount back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor {
	public class LELevelTarget : MonoBehaviour {
		public ItemType type;
		public int subtype;
		public int amount;
		public ElementColor color;

		public Image icon;
		public InputField inputAmount;

		///////////////////////////////////////////////////////////////////////////
		// EDITOR INTERACTION
		///////////////////////////////////////////////////////////////////////////
		public void Reset() {
			// Clears the data only, without calling UpdateView, so the UI keeps showing the old
			// values until a refresh.
			type = ItemType.None;
			subtype = 0;
			amount = 0;
			color = ElementColor.None;
		}

		///////////////////////////////////////////////////////////////////////////
		// UNITY MESSAGES
		///////////////////////////////////////////////////////////////////////////
		void Start() {
			UpdateView();
		}

		public void CopyFrom(LELevelTarget other, bool copyAmount = false) {
			type = other.type;
			subtype = other.subtype;
			color = other.color;
			// The amount stays as it is unless copyAmount is true, so a target's kind can be
			// copied while keeping its own count.
			if(copyAmount) {
				amount = other.amount;
			}
			UpdateView();
		}

		public void UpdateView() {
			if(icon != null) {
				Sprite spr = LEAssets.current.GetTargetSprite(type, subtype, color, false);
				icon.sprite = spr;
				// Hides the icon when the lookup returns no sprite.
				icon.gameObject.SetActive(spr != null);
			}

			if(inputAmount != null) {
				inputAmount.text = amount.ToString();
			}
		}

		public void OnInputAmountEndEdit(string text) {
			// Empty text gives zero, and int.Parse throws on text that is not a number or is out
			// of range.
			amount = string.IsNullOrEmpty(text) ? 0 : int.Parse(text);
		}
	}
}
