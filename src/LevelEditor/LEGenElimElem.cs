/*
 * Edits one elimination-generation entry. UpdateView copies its LEGenElimElemModel into an icon,
 * three input fields and a toggle, and each event handler writes the edited value straight back
 * into the model. Start calls UpdateView once, so later model changes need another call to show.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor
{
	public class LEGenElimElem : MonoBehaviour
	{
		public Image icon;
		public InputField inputMaxGeneratePerRound;
		public InputField inputMaxGenerateTotal;
		public InputField inputMaxOnBoard;
		public Toggle toggleContinuesElimStop;

		public LEGenElimElemModel model = new LEGenElimElemModel();

		// ========================================
		// Unity lifecycle

		void Start()
		{
			UpdateView();
		}

		// ========================================

		public void UpdateView()
		{
			// The local sprite hides the icon field, so the field is reached as this.icon.
			Sprite icon = LEAssets.current.GetElementSprite(model.type, model.subtype.ToString(), model.color, model.hp, false);
			this.icon.sprite = icon;
			this.icon.gameObject.SetActive(icon != null);

			this.inputMaxGeneratePerRound.text = model.maxGeneratePerRound.ToString();
			this.inputMaxGenerateTotal.text = model.maxGenerateTotal.ToString();
			this.inputMaxOnBoard.text = model.maxOnBoard.ToString();
			this.toggleContinuesElimStop.isOn = model.continuesElimStop;

			// Hides an "IconDel" sibling of the icon when one exists.
			Transform iconDel = this.icon.transform.parent.Find("IconDel");
			if(iconDel != null)
			{
				iconDel.gameObject.SetActive(false);
			}
		}

		// ========================================
		// Button & Toggle Events

		public void OnInputMaxGeneratePerRoundEndEdit(string text)
		{
			// Blank text gives 0, and other text is parsed with int.Parse, which throws on
			// non-numeric text.
			model.maxGeneratePerRound = string.IsNullOrEmpty(text) ? 0 : int.Parse(text);
		}

		public void OnInputMaxGenerateTotalEndEdit(string text)
		{
			// Unlike the default-generation editor, a blank total here becomes 0, not 99999.
			model.maxGenerateTotal = string.IsNullOrEmpty(text) ? 0 : int.Parse(text);
		}

		public void OnInputMaxOnBoardEndEdit(string text)
		{
			model.maxOnBoard = string.IsNullOrEmpty(text) ? 0 : int.Parse(text);
		}

		public void OnToggleContinuesElimStopValueChanged(bool isOn)
		{
			model.continuesElimStop = isOn;
		}
	}
}
