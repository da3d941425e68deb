/*
 * Marks a level-editor cell as a shaft. While the shaft is attached, the cell's tile is hidden,
 * and removing the shaft shows the tile again. The cell's JSON stores only a true "isShaft" flag,
 * and saving writes that flag before handing off to the base class. The sprite turns to follow the
 * cell's direction.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Utils;
using QuabeRex.UI;

namespace LevelEditor
{
	public class LEShaft : LECellProperty
	{
		public LEShaft() {}
		
		// -----------------------------------------------------------------------------------------------------------
		// overrides
		// -----------------------------------------------------------------------------------------------------------
		public override string PropertyName()
		{
			return "Shaft";
		}
		
		public override bool Equals(LECellProperty other)
		{
			// A shaft holds no data of its own, so any shaft equals any other shaft.
			return other is LEShaft;
		}
		
		public override void OnAddToCell()
		{
			base.OnAddToCell();
			
			LECellView cell = cellView;
			if (cell != null)
			{
				cell.SetTileVisible(false);
			}
		}
		
		public override void OnRemoveFromCell()
		{
			base.OnRemoveFromCell();
			
			LECellView cell = cellView;
			if (cell != null)
			{
				cell.SetTileVisible(true);
			}
		}
		
		public override void OnCellDirectionChanged(Direction direction)
		{
			UpdateView();
		}
		
		public override bool CopyFrom(LECellProperty other)
		{
			LEShaft src = other as LEShaft;
			if (src == null) return false;
			
			return base.CopyFrom(other);
		}

		public override bool CanDeserialize(MTJSONObject cellData)
		{
			MTJSONObject shaft = cellData["isShaft"];
			// A missing key and a false value both mean the cell has no shaft.
			return shaft != null && shaft.b;
		}

		public override bool Deserialize(MTJSONObject cellData)
		{
			MTJSONObject shaft = cellData["isShaft"];
			return shaft != null && shaft.b ? base.Deserialize(cellData) : false;
		}
		
		public override bool Serialize(MTJSONObject cellData)
		{
			cellData.Set("isShaft", true);
			return base.Serialize(cellData);
		}

		public override void RemoveSelfFromCellData(MTJSONObject cellData)
		{
			// Only the flag key is removed, and the base class is not called.
			cellData.Remove("isShaft");
		}
		
		protected override void UpdateView()
		{
			SetSprite(LEAssets.current.GetSprite("LEShaft"));
			
			Vector3 direction = new Vector3(0, 0, 0);
			// UI previews keep a zero rotation. In the editor, Up turns to 180, Left to 270, Right
			// to 90, and any other direction to 0.
			if (!isUI)
			{
				switch (cellView.direction)
				{
				case Direction.Up: direction.z = 180; break;
				case Direction.Left: direction.z = 270; break;
				case Direction.Right: direction.z = 90; break;
				default: direction.z = 0; break;
				}
			}
			
			transform.localEulerAngles = direction;
			
			base.UpdateView();
		}
	}
}
