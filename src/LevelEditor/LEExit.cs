/*
 * Marks an editor cell as a level exit. The property has no data of its own and is stored in the
 * cell JSON only as an "isExit" flag set to true. When the cell's direction changes, the sprite is
 * redrawn, moved to the matching edge of the cell and rotated to face that way.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;
using QuabeRex.UI;
using UnityEngine.EventSystems;

namespace LevelEditor
{
    public class LEExit : LECellProperty
    {
        public LEExit() : base() { }

        public override System.String PropertyName()
        {
            return "Exit";
        }

        /// <summary>
        /// An exit has no fields to compare, so any other LEExit counts as equal.
        /// </summary>
        public override System.Boolean Equals(LECellProperty other)
        {
            return other is LEExit;
        }

        public override void OnCellDirectionChanged(Direction direction)
        {
            UpdateView();
        }

        /// <summary>
        /// Returns false without copying when other is not an exit; otherwise the base class copies
        /// the shared state.
        /// </summary>
        public override System.Boolean CopyFrom(LECellProperty other)
        {
            LEExit otherProperty = other as LEExit;
            if (otherProperty == null)
            {
                return false;
            }
            return base.CopyFrom(other);
        }

        public override System.Boolean CanDeserialize(MTJSONObject cellData)
        {
            // A missing key and a false value both mean the cell is not an exit.
            MTJSONObject isExit = cellData["isExit"];
            return isExit != null && isExit.b;
        }

        public override System.Boolean Deserialize(MTJSONObject cellData)
        {
            MTJSONObject isExit = cellData["isExit"];
            // Because of short-circuiting, base.Deserialize runs only when the flag is present and
            // true.
            return isExit != null && isExit.b && base.Deserialize(cellData);
        }

        public override System.Boolean Serialize(MTJSONObject cellData)
        {
            // Only true is ever written; a non-exit cell is one with the key removed by
            // RemoveSelfFromCellData.
            cellData.Set("isExit", true, true);
            return base.Serialize(cellData);
        }

        public override void RemoveSelfFromCellData(MTJSONObject cellData)
        {
            cellData.Remove("isExit");
        }

        protected override void UpdateView()
        {
            SetSprite(LEAssets.current.GetSprite("LEExit", false));
            Vector3 rotateVector = new Vector3(0, 0, 0);
            if (!isUI)
            {
                Vector3 moveVector = new Vector3(0, 0, transform.localPosition.z);
                // For example, Left gives x = -0.7 and a 270 degree turn. The current z is kept so
                // the depth doesn't change. Down and any other value fall to the default.
                switch (cellView.direction)
                {
                    case Direction.Up: moveVector.y = 0.7f; rotateVector.z = 180; break;
                    case Direction.Left: moveVector.x = -0.7f; rotateVector.z = 270; break;
                    case Direction.Right: moveVector.x = 0.7f; rotateVector.z = 90; break;
                    default: moveVector.y = -0.7f; rotateVector.z = 0; break;
                }
                transform.localPosition = moveVector;
            }
            // In UI mode the position is left alone and the rotation stays at zero.
            transform.localEulerAngles = rotateVector;
            base.UpdateView();
        }
    }
}
