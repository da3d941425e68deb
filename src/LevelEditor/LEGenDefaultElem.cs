/*
 * Edits one default-generation entry. UpdateView shows the fields of its LEGenDefaultElemModel in
 * an icon and four input fields, and each end-edit handler parses the text back into the model.
 * Start runs UpdateView once, so later changes to the model show only after another UpdateView
 * call.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor
{
	public class LEGenDefaultElem : MonoBehaviour
	{
		public Image icon;
		public InputField inputMaxLimit;
		public InputField inputMaxGeneratePerRound;
		public InputField inputMaxGenerateTotal;
		public InputField inputReduceRate;

		public LEGenDefaultElemModel model = new LEGenDefaultElemModel();

		// ========================================
		// Unity lifecycle

		void Start()
		{
			UpdateView();
		}

		// ========================================

		public void UpdateView()
		{
			// The local sprite hides the icon field, so the field is reached as this.icon below.
			Sprite icon = LEAssets.current.GetElementSprite(model.type, model.subtype.ToString(), model.color, model.hp, false);
			this.icon.sprite = icon;
			this.icon.gameObject.SetActive(icon != null);

			this.inputMaxLimit.text = model.maxLimit.ToString();
			this.inputMaxGeneratePerRound.text = model.maxGeneratePerRound.ToString();
			this.inputMaxGenerateTotal.text = model.maxGenerateTotal.ToString();
			this.inputReduceRate.text = model.reduceRate.ToString();

			// A sibling named "IconDel" under the icon's parent is hidden whenever one exists.
			Transform iconDel = this.icon.transform.parent.Find("IconDel");
			if(iconDel != null)
			{
				iconDel.gameObject.SetActive(false);
			}
		}

		// ========================================
		// Button & Toggle Events

		public void OnInputMaxLimitEndEdit(string text)
		{
			// Blank inputs fall back to the same defaults that Reset uses: 0 here and for
			// per-round, 99999 for the total and 100 for the reduce rate.
			model.maxLimit = string.IsNullOrEmpty(text) ? 0 : int.Parse(text);
		}

		public void OnInputMaxGeneratePerRoundEndEdit(string text)
		{
			model.maxGeneratePerRound = string.IsNullOrEmpty(text) ? 0 : int.Parse(text);
		}

		public void OnInputMaxGenerateTotalEndEdit(string text)
		{
			model.maxGenerateTotal = string.IsNullOrEmpty(text) ? 99999 : int.Parse(text);
		}

		public void OnInputReduceRateEndEdit(string text)
		{
			model.reduceRate = string.IsNullOrEmpty(text) ? 100 : int.Parse(text);
		}
	}
}
