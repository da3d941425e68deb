/*
 * Dye rug cell property holding a single ElementColor. The color is edited through a dropdown,
 * compared and copied by Equals and CopyFrom, and stored as an integer under the cell's "dyeRug"
 * key. It is drawn with a sprite chosen by the color's name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Utils;

namespace LevelEditor
{
    public class LEDyeRug : LECellProperty
    {
        [SerializeField]
        private ElementColor _color;

        public override string PropertyName()
        {
            return "DyeRug";
        }

        public override List<RectTransform> GetPropertyInfoView(bool includeTitle)
        {
            List<RectTransform> infoList = base.GetPropertyInfoView(true);

            {
                PropertyDropdownView dropdown = PropertyViewManager.Current.CreateDropdownView(-1);
                Dropdown.DropdownEvent onValueChange = new Dropdown.DropdownEvent();
                // The dropdown index is cast straight to ElementColor, so the options in
                // _elementColorSgtring must follow the enum's order. For example, index 2 becomes
                // (ElementColor)2.
                onValueChange.AddListener((index) =>
                {
                    _color = (ElementColor)index;
                });
                dropdown.SetView("Color",
                    _elementColorSgtring, (int)_color, onValueChange);
                infoList.Add(dropdown.transform as RectTransform);
            }

            return infoList;
        }

        public override bool Equals(LECellProperty other)
        {
            LEDyeRug dyeRugTile = other as LEDyeRug;
            if(!(dyeRugTile is LEDyeRug))
                return false;
            return (dyeRugTile._color == _color) ;
        }

        public override bool CopyFrom(LECellProperty other)
        {
            LEDyeRug dyeRugTile = other as LEDyeRug;
            if(dyeRugTile == null)
            {
                return false;
            }

            _color = dyeRugTile._color;

            return base.CopyFrom(other);
        }

        public override bool CanDeserialize(MTJSONObject cellData)
        {
            MTJSONObject data = cellData["dyeRug"];
            return data != null;
        }

        public override bool Deserialize(MTJSONObject cellData)
        {
            MTJSONObject data = cellData["dyeRug"];
            if(data != null)
            {
                // Reads the bare integer that Serialize writes and casts it back to ElementColor.
                _color = (ElementColor)data.i;
                return base.Deserialize(cellData);
            }
            return false;
        }

        public override bool Serialize(MTJSONObject cellData)
        {
            cellData.Set("dyeRug", (int)_color, true);
            return base.Serialize(cellData);
        }

        public override void RemoveSelfFromCellData(MTJSONObject cellData)
        {
            cellData.Remove("dyeRug");
        }

        protected override void UpdateView()
        {
            // The sprite name is built from the enum member's name, so each color needs an asset
            // named "LEDyeRug_" followed by that name.
            SetSprite(LEAssets.current.GetSprite("LEDyeRug_" + _color.ToString(), false));
            base.UpdateView();
        }
    }
}
