/*
 * A UI component that stores an element description (type, subtype, color, hp) with an integer
 * weight and shows it through an optional icon and weight input. Field values reach the UI only
 * through UpdateView, which Start and CopyFrom call, and typed weights come back only through
 * OnInputWeightEndEdit.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor
{
	public class LEElementWeight : MonoBehaviour
	{
		public ElementType type;
		public int subType;
		public int weight;
		public ElementColor color;
		public int hp;

		public Image icon;
		public InputField inputWeight;

		// ========================================

		public void Reset()
		{
			type = ElementType.None;
			subType = 0;
			weight = 0;
			color = ElementColor.None;
			// hp resets to 1, not 0, the same hp default that LEGenDefaultElemModel uses.
			hp = 1;
		}

		// ========================================
		// Unity lifecycle

		void Start()
		{
			UpdateView();
		}

		// ========================================
		// Public methods

		public void CopyFrom(LEElementWeight other, bool copyWeight = false)
		{
			type = other.type;
			subType = other.subType;
			color = other.color;
			hp = other.hp;
			// The weight is kept unless asked for, so copying only the element leaves this entry's
			// weight as it was.
			if(copyWeight)
			{
				weight = other.weight;
			}
			UpdateView();
		}

		/// <summary>
		/// Compares only the element identity fields and ignores weight, so two entries with
		/// different weights are equal.
		/// </summary>
		public bool Equals(LEElementWeight other)
		{
			return type == other.type && subType == other.subType && color == other.color && hp == other.hp;
		}

		// ========================================

		public void UpdateView()
		{
			if(icon != null)
			{
				Sprite sp = LEAssets.current.GetElementSprite(type, subType.ToString(), color, hp, false);
				icon.sprite = sp;
				// Hides the icon when no sprite comes back for this combination.
				icon.gameObject.SetActive(sp != null);
			}
			if(inputWeight != null)
			{
				inputWeight.text = weight.ToString();
			}
		}

		// ========================================
		// Button & Toggle Events

		public void OnInputWeightEndEdit(string text)
		{
			// Blank text means 0, and any other text goes through int.Parse, which throws on
			// non-numeric input.
			weight = string.IsNullOrEmpty(text) ? 0 : int.Parse(text);
		}
	}
}
