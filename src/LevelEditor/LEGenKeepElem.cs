/*
 * Inspector panel that edits one LEGenKeepElemModel through Unity UI dropdowns and input fields.
 * Awake fills the type and color dropdowns from the enum names, then Start pushes the model into
 * the controls through UpdateView. Unity runs Awake before Start, so the options exist by the time
 * values are selected. Each change or end-edit handler writes straight back into the model, and
 * only Bomb elements get a real subtype list. If the model is replaced or changed elsewhere,
 * UpdateView must be called again to refresh the controls.
 */
using System;
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor {
	public class LEGenKeepElem : MonoBehaviour {

		public Dropdown dropdownType;
		public Dropdown dropdownSubtype;
		public Dropdown dropdownColor;
		public InputField inputHp;
		public InputField inputMinOnBoard;
		public InputField inputMaxOnBoard;
		public InputField inputStartSpawn;
		public InputField inputExpectedMoves;
		
		public LEGenKeepElemModel model = new LEGenKeepElemModel();
		
		// Use this for initialization
		void Awake() {
			var typeOptions = new List<string>(Enum.GetNames(typeof(ElementType)));
			this.dropdownType.ClearOptions();
			this.dropdownType.AddOptions(typeOptions);
			
			var colorOptions = new List<string>(Enum.GetNames(typeof(ElementColor)));
			this.dropdownColor.ClearOptions();
			this.dropdownColor.AddOptions(colorOptions);
		}
		
		// Use this for initialization
		void Start() {
			this.UpdateView();
		}

		public void UpdateView() {
			this.SetDropdownValue(this.dropdownType, this.model.type.ToString());
			this.UpdateDropdownSubtype();
			this.SetDropdownValue(this.dropdownColor, this.model.color.ToString());
			this.inputHp.text = this.model.hp.ToString();
			this.inputMinOnBoard.text = this.model.minOnBoard.ToString();
			this.inputMaxOnBoard.text = this.model.maxOnBoard.ToString();
			this.inputStartSpawn.text = this.model.startSpawn.ToString();
			this.inputExpectedMoves.text = this.model.expectedMoves;
		}
		
		/// <summary>
		/// Subtype resets to 0 only when the type really changes, and the subtype dropdown is then
		/// rebuilt for the new type.
		/// </summary>
		public void OnDropdownTypeValueChanged(int value) {
			ElementType newType = DataUtil.ParseEnum<ElementType>(this.dropdownType.options[value].text);
			if (this.model.type != newType) {
				this.model.type = newType;
				this.model.subtype = 0;
				this.UpdateDropdownSubtype();
			}
		}
		
		/// <summary>
		/// value indexes the options that UpdateDropdownSubtype built. For non-Bomb types the only
		/// option is "None" and subtype stays 0.
		/// </summary>
		public void OnDropdownSubtypeValueChanged(int value) {
			if (this.model.type == ElementType.Bomb) {
				this.model.subtype = (int)DataUtil.ParseEnum<BombType>(this.dropdownSubtype.options[value].text);
			} else {
				this.model.subtype = 0;
			}
		}
		
		public void OnDropdownColorValueChanged(int value) {
			this.model.color = DataUtil.ParseEnum<ElementColor>(this.dropdownColor.options[value].text);
		}
		
		/// <summary>
		/// int.Parse throws FormatException on non-numeric text. Empty text falls back to 1 here
		/// and for minOnBoard, but to 0 for maxOnBoard and startSpawn.
		/// </summary>
		public void OnInputHpEndEdit(string text) {
			this.model.hp = string.IsNullOrEmpty(text) ? 1 : int.Parse(text);
		}
		
		public void OnInputMinOnBoardEndEdit(string text) {
			this.model.minOnBoard = string.IsNullOrEmpty(text) ? 1 : int.Parse(text);
		}
		
		public void OnInputMaxOnBoardEndEdit(string text) {
			this.model.maxOnBoard = string.IsNullOrEmpty(text) ? 0 : int.Parse(text);
		}
		
		public void OnInputStartSpawnEndEdit(string text) {
			this.model.startSpawn = string.IsNullOrEmpty(text) ? 0 : int.Parse(text);
		}
		
		public void OnInputExpectedMovesEndEdit(string text) {
			this.model.expectedMoves = text;
		}
		
		/// <summary>
		/// Selects the option whose text equals valueText, falling back to index 0 when nothing
		/// matches.
		/// </summary>
		private void SetDropdownValue(Dropdown dropdown, string valueText) {
			List<Dropdown.OptionData> options = dropdown.options;
			int selectedIndex = 0;
			for (int i = 0, icnt = options.Count; i < icnt; ++i) {
				if (options[i].text == valueText) {
					selectedIndex = i;
					break;
				}
			}
			dropdown.value = selectedIndex;
			dropdown.RefreshShownValue();
		}
		
		/// <summary>
		/// The label Text is looked up on the dropdown's parent object. For Bomb, an undefined
		/// subtype such as 99 formats as "99", matches no BombType name and selects index 0.
		/// </summary>
		private void UpdateDropdownSubtype() {
			string label = null;
			List<string> options = null;
			string value = null;
			if (this.model.type == ElementType.Bomb) {
				label = "Bomb Type";
				options = new List<string>(Enum.GetNames(typeof(BombType)));
				value = ((BombType)this.model.subtype).ToString();
			}
			Text textLabel = this.dropdownSubtype.transform.parent.GetComponent<Text>();
			if (label != null) {
				textLabel.text = label;
			} else {
				textLabel.text = "Subtype";
			}
			this.dropdownSubtype.ClearOptions();
			if (options != null) {
				this.dropdownSubtype.AddOptions(options);
			} else {
				this.dropdownSubtype.options.Add(new Dropdown.OptionData("None"));
			}
			if (value == null) {
				value = "None";
			}
			this.SetDropdownValue(this.dropdownSubtype, value);
		}

	} // end class

} // end namespace
