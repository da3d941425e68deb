/*
 * Marks a level-editor cell as jammed using a single boolean "Jam" key in the cell's JSON.
 * Serialize writes the key as true. CanDeserialize and Deserialize accept the cell only when the
 * key is present and true, and RemoveSelfFromCellData deletes it. The class has no fields of its
 * own, so the sprite is its only visible state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Utils;

namespace LevelEditor
{
    public class LEJam : LECellProperty
    {
        public LEJam()
          
        {
        }

        #region Override Method

        public override string PropertyName()
        {
            return "Jam";
        }

        /// <summary>
        /// There are no fields to compare, so every LEJam equals every other LEJam.
        /// </summary>
        public override bool Equals(LECellProperty other)
        {
            return other is LEJam;
        }

        public override bool CopyFrom(LECellProperty other)
        {
            var source = other as LEJam;
            if (source == null)
            {
                return false;
            }

            return base.CopyFrom(other);
        }

        public override bool CanDeserialize(MTJSONObject cellData)
        {
            var dataJSONObject = cellData["Jam"];
            // A key stored as false is treated like a missing key, so the cell does not get this
            // property.
            return dataJSONObject != null && dataJSONObject.b;
        }

        public override bool Deserialize(MTJSONObject cellData)
        {
            var dataJSONObject = cellData["Jam"];
            if (dataJSONObject != null && dataJSONObject.b)
            {
                return base.Deserialize(cellData);
            }

            return false;
        }

        public override bool Serialize(MTJSONObject cellData)
        {
            cellData.Set("Jam", true);
            return base.Serialize(cellData);
        }

        public override void RemoveSelfFromCellData(MTJSONObject cellData)
        {
            cellData.Remove("Jam");
        }

        #endregion

        #region Protected Method

        protected override void UpdateView()
        {
            SetSprite(LEAssets.current.GetSprite("LEJam"));
            base.UpdateView();
        }

        #endregion
    }
}
