using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor {
/// <summary>
/// Covers a fixed 3x3 block and has an open or closed state.
/// </summary>
public class LECurtain : LECellProperty {
	#region implement
	/// <summary>
	/// Gets the name of the property.
	/// </summary>
	/// <returns>The property name.</returns>
	public override string PropertyName() {
		return "Curtain";
	}

	public override List<RectTransform> GetPropertyInfoView (bool includeTitle) {
		var propertyInfoView = base.GetPropertyInfoView (true);

		var dropDownView = PropertyViewManager.Current.CreateDropdownView(-1f);
		var dropDownEvent = new UnityEngine.UI.Dropdown.DropdownEvent();
		dropDownEvent.AddListener((index)=>{
			// Index 1 is "Open", following the order of STATES.
			this._isOpen = index == 1;
		});

		dropDownView.SetView("State", STATES, _isOpen ? 1 : 0, dropDownEvent);
		propertyInfoView.Add(dropDownView.transform as RectTransform);
		return propertyInfoView;
	}

	/// <summary>
	/// Determines whether the object is equal to this instance.
	/// </summary>
	/// <param name="other">Other.</param>
	public override bool Equals(LECellProperty other) {
		if (other is LECurtain) {
			var o = other as LECurtain;
			return o._isOpen == _isOpen;
		}
		return false;
	}

	/// <summary>
	/// Assigns the comparable values from another object
	/// </summary>
	/// <param name="other">Other.</param>
	public override bool CopyFrom(LECellProperty other)
	{
		var o = other as LECurtain;
		if (o == null) { return false; }
		this._isOpen = o._isOpen;
		return base.CopyFrom(other);
	}

	/// <summary>
	/// Determines if data can be deserialized
	/// </summary>
	/// <returns><c>true</c>, if deserialize was caned, <c>false</c> otherwise.</returns>
	/// <param name="cellData">Cell data.</param>
	public override bool CanDeserialize(MTJSONObject cellData)
	{
		return cellData["curtain"] != null;
	}

	/// <summary>
	/// Deserialize the specified cell data.
	/// </summary>
	/// <param name="cellData">Cell data.</param>
	public override bool Deserialize(MTJSONObject cellData)
	{
		var json = cellData["curtain"];
		if (json != null) {
			// isOpen is read without a default.
			this._isOpen = json["isOpen"].b;
			return base.Deserialize(cellData);
		}
		return false;
	}
	
	/// <summary>
	/// Serialize the specified data
	/// </summary>
	/// <param name="cellData"></param>
	public override bool Serialize(MTJSONObject cellData)
	{
		var json = cellData["curtain"];
		if (json == null || json.isDict == false) {
			json = MTJSONObject.CreateDict();
			cellData.Add("curtain", json);
		}
		json.Set("isOpen", this._isOpen, true);
		return base.Serialize(cellData);
	}

	public override void RemoveSelfFromCellData(MTJSONObject cellData) {
		cellData.Remove("curtain");
	}

	/// <summary>
	/// Fixed footprint. The offset is 3/2 - 0.5 = 1 cell on each axis, so the sprite covers three
	/// cells from this one.
	/// </summary>
	const int ROW_SPAN = 3;
	const int COL_SPAN = 3;
	protected override void UpdateView() {
		// The sprite name is built from the state: LECurtain_Open or LECurtain_Closed.
		this.SetSprite(LEAssets.current.GetSprite("LECurtain_" + (_isOpen ? "Open" : "Closed")));

		Vector3 scale = new Vector3(1, 1, 1);
		if (!this.isUI) {
			Vector3 newLocalPos = new Vector3(0,0, this.transform.localPosition.z);
			// ROW_SPAN drives x and COL_SPAN drives y. Both are 3, so the swap has no visible
			// effect.
			scale.x = ROW_SPAN;
			scale.y = COL_SPAN;
			newLocalPos.x = scale.x / 2f - 0.5f;
			newLocalPos.y = scale.y / 2f - 0.5f;
			this.transform.localPosition = newLocalPos;
		}

		this.transform.localScale = scale;
		
		base.UpdateView();
	}

	#endregion implement

	#region local
	/// <summary>
	/// The index order is what the dropdown uses: 0 is closed and 1 is open.
	/// </summary>
	static private readonly string[] STATES = new string[] {"Closed", "Open"};
	[SerializeField] private bool _isOpen;
	#endregion
}
}
