/*
 * Level-editor cell property for a collection item: its type, a direction stored as an index into
 * fourDirections, a row and column span, and an occurrence index, saved under the "collection" key
 * of a cell's JSON. The span setters cap and couple values by type: unicorn spans pick the
 * direction, and duck spans stay square. UpdateView picks a sprite, sizes and offsets the
 * transform to cover the span, and rotates it by direction. Grid instances register a start flag
 * with the editor grid on each update and delete it when removed. Inspector edits go back through
 * the setters, then resync the input fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Utils;

namespace LevelEditor {
public class LECollection : LECellProperty {
	#region properties
	/// <summary>
	/// Deserialize and CopyFrom write this field directly, so a stored None only becomes ToyUnicorn
	/// when Awake reruns the setter.
	/// </summary>
	[SerializeField] private CollectionType _type;
	/// <summary>
	/// Serialize and UpdateView index fourDirections with this value directly, unlike the direction
	/// getter, which checks the range.
	/// </summary>
	[SerializeField] private int _directionIndex = 0;

	/// <summary>
	/// Selected in the "Occurrence" dropdown and passed on to AddCollectionStartFlag.
	/// </summary>
	[SerializeField] private int _occurrence;
	[SerializeField] private int _rowSpan = 1;
	[SerializeField] private int _colSpan = 1;
	
	/// <summary>
	/// Through this setter the type never stays None; None is replaced by ToyUnicorn.
	/// </summary>
	public CollectionType type {
		get { return _type; }
		set {
			_type = value;
			if (_type == CollectionType.None) {
				_type = CollectionType.ToyUnicorn;
			}
		}
	}

	/// <summary>
	/// An out-of-range index reads as Direction.None. A value not in fourDirections, such as None,
	/// is stored as index 0.
	/// </summary>
	public Direction direction {
		get { 
			if (_directionIndex >= 0 && _directionIndex < fourDirections.Length) {
				return fourDirections[_directionIndex];
			}
			return Direction.None;
		}
		set {
			_directionIndex = Array.IndexOf(fourDirections, value);
			if (_directionIndex == -1) {
				_directionIndex = 0;
			}
		}
	}

	/// <summary>
	/// Caps at 7 but sets no lower bound except for ToyDuck. A unicorn's direction follows its
	/// shape: rowSpan 3 with colSpan 2 gives Up, and equal spans give Left. A duck copies the value
	/// to both spans, floored at 1, so 0 becomes 1x1. The rule uses the current _type, so set the
	/// type before the spans.
	/// </summary>
	public int rowSpan {
		get { return _rowSpan; }
		set {
			_rowSpan = Mathf.Min(value, 7);
			if (_type == CollectionType.ToyUnicorn) {
				if (_rowSpan > _colSpan) {
					this.direction = Direction.Up;
				} else {
					this.direction = Direction.Left;
				}
			} else if (_type == CollectionType.ToyDuck) {
				if (_rowSpan < 1) {
					_rowSpan = 1;
				}
				_colSpan = _rowSpan;
			}
		}
	}

	/// <summary>
	/// Same rules as rowSpan, with the roles swapped.
	/// </summary>
	public int colSpan {
		get { return _colSpan; }
		set {
			_colSpan = Mathf.Min(value, 7);
			if (_type == CollectionType.ToyUnicorn) {
				if (_rowSpan > _colSpan) {
					this.direction = Direction.Up;
				} else {
					this.direction = Direction.Left;
				}
			} else if (_type == CollectionType.ToyDuck) {
				if (_colSpan < 1) {
					_colSpan = 1;
				}
				_rowSpan = _colSpan;
			}
		}
	}

	#endregion properties

	#region implement base methods
	/// <summary>
	/// Reruns each setter on its stored value, so data from Unity serialization gets normalized.
	/// Type goes first because the span rules depend on it. The unicorn span setters then overwrite
	/// whatever direction was assigned just before.
	/// </summary>
	protected override void Awake() {
		base.Awake();

		type = _type;
		direction = direction;
		rowSpan = rowSpan;
		colSpan = colSpan;
	}

	/// <summary>
	/// Gets the name of the property.
	/// </summary>
	/// <returns>The property name.</returns>
	public override string PropertyName() {
		return "Collection";
	}

	/// <summary>
	/// Determines whether the object is equal to this instance.
	/// </summary>
	/// <param name="other">Other.</param>
	public override bool Equals(LECellProperty other) {
		if (other is LECollection) {
			var o = other as LECollection;
			// Occurrence counts toward equality along with type, direction and both spans.
			return o._type == _type 
				&& o._directionIndex == _directionIndex
				&& o._rowSpan == _rowSpan
				&& o._colSpan == _colSpan
				&& o._occurrence == _occurrence;
		}
		return false;
	}
	
	/// <summary>
	/// The occurrence dropdown is always added. Span inputs exist only for ToyUnicorn, so inside
	/// each action the other span view is non-null.
	/// </summary>
	public override List<RectTransform> GetPropertyInfoView (bool includeTitle) {
		var propertyInfoView = base.GetPropertyInfoView (true);

		PropertyInputView rowSpanView = null;
		PropertyInputView colSpanView = null;
		var occurrenceView = PropertyViewManager.Current.CreateDropdownView(-1f);
		if (_type == CollectionType.ToyUnicorn) {
			rowSpanView = PropertyViewManager.Current.CreateInputView (-1f);
			colSpanView = PropertyViewManager.Current.CreateInputView (-1f);
		}

		if (rowSpanView != null) {
			// The typed number goes through the rowSpan setter. If the setter changed it (9 is
			// capped to 7), the field is rewritten and the column field is left alone. Otherwise
			// the column field is resynced if it no longer matches.
			Action<string> rowSpanAction = (val) => {
				this.rowSpan = rowSpanView.numberValue;
				if (rowSpanView.numberValue != this._rowSpan) {
					rowSpanView.SetInputValue(this._rowSpan.ToString());
					return;
				}

				if (colSpanView.numberValue != this._colSpan) {
					colSpanView.SetInputValue(this._colSpan.ToString());
				}
			};
			rowSpanView.SetView("Row Span", _rowSpan.ToString(), true, rowSpanAction);
			propertyInfoView.Add(rowSpanView.transform as RectTransform);
		}


		if (colSpanView != null) {
			Action<string> colSpanAction = (val) => {
				this.colSpan = colSpanView.numberValue;
				if (colSpanView.numberValue != this._colSpan) {
					colSpanView.SetInputValue(this._colSpan.ToString());
					return;
				}

				if (rowSpanView.numberValue != this._rowSpan) {
					rowSpanView.SetInputValue(this._rowSpan.ToString());
				}
			};
			colSpanView.SetView("Col Span", _colSpan.ToString(), true, colSpanAction);
			propertyInfoView.Add(colSpanView.transform as RectTransform);
		}


		// The listener stores the index directly and does not refresh the view.
		var occurrenceDropdownEvent = new UnityEngine.UI.Dropdown.DropdownEvent();
		occurrenceDropdownEvent.AddListener((index)=>{
			_occurrence = index;
		});
		occurrenceView.SetView("Occurrence", _toyOccurrenceSgtring, _occurrence, occurrenceDropdownEvent);
		propertyInfoView.Add(occurrenceView.transform as RectTransform);

		return propertyInfoView;
	}


	/// <summary>
	/// Assigns the comparable values from another object
	/// </summary>
	/// <param name="other">Other.</param>
	public override bool CopyFrom(LECellProperty other)
	{
		// Copies raw fields without the setters, so no capping or duck squaring happens. A
		// non-LECollection returns false.
		var o = other as LECollection;
		if (o == null) { return false; }
		this._type = o._type;
		this._rowSpan = o._rowSpan;
		this._colSpan = o._colSpan;
		this._directionIndex = o._directionIndex;
		this._occurrence = o._occurrence;

		return base.CopyFrom(other);
	}

	/// <summary>
	/// Determines if data can be deserialized
	/// </summary>
	/// <returns><c>true</c>, if deserialize was caned, <c>false</c> otherwise.</returns>
	/// <param name="cellData">Cell data.</param>
	public override bool CanDeserialize(MTJSONObject cellData)
	{
		return cellData["collection"] != null;
	}

	/// <summary>
	/// Deserialize the specified cell data.
	/// </summary>
	/// <param name="cellData">Cell data.</param>
	public override bool Deserialize(MTJSONObject cellData)
	{
		// Type and both spans must be present. Direction and occurrence fall back to 0 when
		// missing. The saved direction is a Direction value, which GetFourDirectionIndex converts
		// back to an index.
		var json = cellData["collection"];
		if (json != null) {
			_type = (CollectionType)json["type"].i;
			this._rowSpan = json["rowSpan"].i;
			this._colSpan = json["colSpan"].i;
			this._directionIndex = GetFourDirectionIndex((Direction)json.GetInt("direction", 0), 0);
			this._occurrence = json.GetInt("occurrence", 0);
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
		// A missing or non-dictionary "collection" entry is replaced with a new dictionary before
		// the fields are written.
		var json = cellData["collection"];
		if (json == null || json.isDict == false) {
			json = MTJSONObject.CreateDict();
			cellData.Add("collection", json);
		}
		json.Set("type", (int)this._type, true);
		json.Set("rowSpan", this._rowSpan, true);
		json.Set("colSpan", this._colSpan, true);
		// The Direction value is written, not the index, to match what Deserialize expects.
		json.Set("direction", (int)fourDirections[_directionIndex], true);
		json.Set("occurrence", _occurrence, true);
		return base.Serialize(cellData);
	}

	public override void RemoveSelfFromCellData(MTJSONObject cellData) {
		cellData.Remove("collection");
	}

	/// <summary>
	/// Only grid instances, not inspector icons, prompt a paired box element to refresh.
	/// </summary>
	public override void OnAddToCell() {
		if (!this.isUI) {
			CheckToUpdateOthers();
		}
		base.OnAddToCell();
	}
	/// <summary>
	/// Deletes the start flag that UpdateView registered at this cell's row and column.
	/// </summary>
	public override void OnRemoveFromCell() {
		if (!this.isUI && LevelEditorController.current != null) {
			var model = cellView.model;
			var row = model.row;
			var col = model.col;
			LevelEditorController.current.grid.DeleteCollectionStartFlag(row, col);
			CheckToUpdateOthers();
		}
		base.OnRemoveFromCell();
	}

	/// <summary>
	/// Only Mice over a MiceBox, or Antique over an AntiqueBox, triggers
	/// element.DelayUpdateView(0).
	/// </summary>
	private void CheckToUpdateOthers() {
		var element = cellView.GetProperty<LEElement>();
		if (element != null) {
			if ((this._type == CollectionType.Mice && element.type == ElementType.MiceBox)
				|| (this._type == CollectionType.Antique && element.type == ElementType.AntiqueBox)) {
				element.DelayUpdateView(0);
			}
		}
	}
	
	protected override void UpdateView() {
		// For None the sprite is cleared, and the transform and start-flag steps are skipped.
		if (_type == CollectionType.None) {
			this.SetSprite(null);
			base.UpdateView();
			return;
		}
		float cellWidthScale = 1;
		if (_type == CollectionType.ToyUnicorn) {//// ToyUnicorn
			// The ratio is long side over short side, so 2x3 and 3x2 both give 1.5, which selects
			// envelope2x3 with scale 0.5*2 = 1. A 1x2 span selects envelope1x2 with scale 1, and
			// 2x2 selects envelope1x1 with scale 1.
			int ROW_SPAN = Math.Max(_rowSpan, _colSpan);
			int COL_SPAN = Math.Min(_rowSpan, _colSpan);
			float unicornRatio = ((float)ROW_SPAN) / COL_SPAN;
			const float UNICORN_RATIO_1x1 = 1f;
			const float UNICORN_RATIO_1x2 = 2f;
			const float UNICORN_RATIO_2x3 = 1.5f;
			const float UNICORN_RATIO_3x4 = 1.3333334f;
			// Each sprite matches a band of ±0.01 around its ratio. Other ratios, such as 3 from
			// 1x3, keep envelope1x1 and scale 1. A zero span makes the float ratio infinite or
			// NaN, which also falls through to these defaults.
			const float UNICORN_RATIO_DEVIATION = 0.01f;
			string spriteName = "envelope1x1";
			if (unicornRatio > UNICORN_RATIO_1x1 - UNICORN_RATIO_DEVIATION && unicornRatio < UNICORN_RATIO_1x1 + UNICORN_RATIO_DEVIATION) {
				spriteName = "envelope1x1";
				cellWidthScale = 0.5f * _colSpan;
			} else if (unicornRatio > UNICORN_RATIO_1x2 - UNICORN_RATIO_DEVIATION && unicornRatio < UNICORN_RATIO_1x2 + UNICORN_RATIO_DEVIATION) {
				spriteName = "envelope1x2";
				cellWidthScale = (1) * COL_SPAN;
			} else if (unicornRatio > UNICORN_RATIO_2x3 - UNICORN_RATIO_DEVIATION && unicornRatio < UNICORN_RATIO_2x3 + UNICORN_RATIO_DEVIATION) {
				spriteName = "envelope2x3";
				cellWidthScale = 0.5f * COL_SPAN;
			} else if (unicornRatio > UNICORN_RATIO_3x4 - UNICORN_RATIO_DEVIATION && unicornRatio < UNICORN_RATIO_3x4 + UNICORN_RATIO_DEVIATION) {
				// envelope3x4 leaves cellWidthScale at 1.
				spriteName = "envelope3x4";
			}
			this.SetSprite(LEAssets.current.GetSprite(spriteName));
		} else {
			// Other types use a sprite named after the enum member.
			this.SetSprite(LEAssets.current.GetSprite(_type.ToString()));
		}

		var dir = fourDirections[_directionIndex];
		Vector3 scale = new Vector3(1, 1, 1);
		Vector3 rotation = new Vector3(0,0,0);
		if (!this.isUI) {
			// The sprite is centred on its anchor cell. Shifting by span/2 - 0.5 makes it cover
			// the span: a 3x3 duck at scale 3 shifts by (1, 1). The z coordinate is kept.
			Vector3 newLocalPos = new Vector3(0,0, this.transform.localPosition.z);
			if (_type == CollectionType.ToyDuck) {
				// A duck scales by its smaller span.
				scale.x = scale.y = scale.z = Mathf.Min (_rowSpan, _colSpan);
				newLocalPos.x = scale.x / 2f - 0.5f;
				newLocalPos.y = scale.y / 2f - 0.5f;
			} else if (_type == CollectionType.ToyUnicorn) {
				// The unicorn's offset uses the actual spans: rowSpan 3 with colSpan 2 shifts by
				// (0.5, 1).
				if (dir == Direction.Left || dir == Direction.Right) {
					scale.x = cellWidthScale;
					scale.y = cellWidthScale;
					newLocalPos.x = (_colSpan)/2f - 0.5f;
					newLocalPos.y = (_rowSpan)/2f - 0.5f;
				} else {
					scale.x = cellWidthScale;
					scale.y = cellWidthScale;
					newLocalPos.x = (_colSpan)/2f - 0.5f;
					newLocalPos.y = (_rowSpan)/2f - 0.5f;
				}
			}
			this.transform.localPosition = newLocalPos;
		} else if (_type == CollectionType.ToyUnicorn) {
			scale.x = 0.5f;
		}

		// Left is 90 degrees, Right 270, Down 180, and Up or anything else 0.
		if (dir == Direction.Left) {
			rotation.z = 90;
		} else if (dir == Direction.Right) {
			rotation.z = 270;
		} else if (dir == Direction.Down) {
			rotation.z = 180;
		} else {
			rotation.z = 0;
		}

		this.transform.localScale = scale;
		this.transform.localEulerAngles = rotation;

		// Each grid update registers a start flag with the current spans and occurrence.
		if (!isUI) {
			var model = cellView.model;
			var row = model.row;
			var col = model.col;
			LevelEditorController.current.grid.AddCollectionStartFlag(row, col, _rowSpan, _colSpan, _occurrence);
		}
		
		base.UpdateView();
	}
	#endregion implement base methods
}
}
