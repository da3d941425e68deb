/*
 * Stateless marker property that hides a cell's tile while it is attached. OnAddToCell hides the
 * tile and OnRemoveFromCell shows it again, both only when a cell view exists. It is stored as
 * "enable": false, and only that exact false value lets CanDeserialize and Deserialize accept the
 * cell.
 */
using System.Collections.Generic;
using UnityEngine;
using QuabeRex;
using QuabeRex.Utils;

namespace LevelEditor
{
    public class LEDisable : LECellProperty
    {
        public override string PropertyName()
        {
            return "Disable";
        }

        /// <summary>
        /// With no fields, any two LEDisable instances are equal.
        /// </summary>
        public override bool Equals(LECellProperty other)
        {
            return other is LEDisable;
        }

        public override void OnAddToCell()
        {
            base.OnAddToCell();

            LECellView cellView = this.cellView;
            if (cellView != null)
            {
                cellView.SetTileVisible(false);
            }
        }

        public override void OnRemoveFromCell()
        {
            base.OnRemoveFromCell();

            LECellView cellView = this.cellView;
            if (cellView != null)
            {
                cellView.SetTileVisible(true);
            }
        }

        public override bool CopyFrom(LECellProperty other)
        {
            LEDisable disableTile = other as LEDisable;
            if (disableTile == null)
            {
                return false;
            }

            return base.CopyFrom(other);
        }

        public override bool CanDeserialize(MTJSONObject cellData)
        {
            MTJSONObject data = cellData["enable"];
            // A present "enable": true is rejected, so only disabled cells gain this property.
            return data != null && !data.b;
        }

        public override bool Deserialize(MTJSONObject cellData)
        {
            MTJSONObject data = cellData["enable"];
            if (data != null && !data.b)
            {
                return base.Deserialize(cellData);
            }
            return false;
        }

        public override bool Serialize(MTJSONObject cellData)
        {
            cellData.Set("enable", false, true);
            return base.Serialize(cellData);
        }

        public override void RemoveSelfFromCellData(MTJSONObject cellData)
        {
            // The whole key is removed, since Serialize writes nothing else for this property.
            cellData.Remove("enable");
        }

        protected override void UpdateView()
        {
            SetSprite(LEAssets.current.GetSprite("LEDisable", false));
            base.UpdateView();
        }
    }
}
