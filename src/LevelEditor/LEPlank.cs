/*
 * Describes a plank that spans several cells and collects a chosen target element up to a
 * capacity. The target is held as three fields (type, subtype and colour) but is edited as one
 * dropdown index. GetTargetIndex turns the fields into an index for display, and ParseTargetType
 * turns a chosen index back into the fields. The remaining integers come from numeric inputs whose
 * callbacks write straight into the fields. All seven fields are saved to and loaded from a
 * "plank" dictionary in the cell JSON, and UpdateView stretches the sprite to the row and column
 * spans.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Utils;

namespace LevelEditor
{
    /// <summary>
    /// 木板
    /// </summary>
    public class LEPlank : LECellProperty
    {
        #region Const & Static Field

        /// <summary>
        /// These are keys of the nested dictionary, except JSON_KEY_MAIN, the cell-level key whose
        /// presence marks the cell as having a plank.
        /// </summary>
        private const string JSON_KEY_MAIN = "plank";
        private const string JSON_KEY_INDEX = "index";
        private const string JSON_KEY_CAPACITY = "capacity";
        private const string JSON_KEY_ROWSPAN = "rowSpan";
        private const string JSON_KEY_COLSPAN = "colSpan";
        private const string JSON_KEY_TARGET_TYPE = "targetType";
        private const string JSON_KEY_TARGET_SUBTYPE = "targetSubType";
        private const string JSON_KEY_TARGET_COLOR = "targetColor";

        /// <summary>
        /// Dropdown labels. A label's position is the index that GetTargetIndex returns and
        /// ParseTargetType accepts, so the order here must agree with the numbers in both methods.
        /// </summary>
        private static string[] TARGET_TYPE_STRING = { "None", "Jelly-Red", "Jelly-Blue", "Jelly-Green", "Jelly-Yellow", "Jelly-Purple", "Jelly-Brown", "Jelly-Pink", "MarkedJelly", "Cup", "Bomb-Small", "Bomb-Line", "Bomb_Square", "Bomb_Color" };
        #endregion

        /// <summary>
        /// Only bombs use a nonzero value: ParseTargetType sets 3, 9, 6 or 4 for them and 0 for
        /// every other target.
        /// </summary>
        [SerializeField]
        private int _targetSubType = 0;
        /// <summary>
        /// _index and _capacity are plain numbers edited through the panel, and nothing here limits
        /// their range.
        /// </summary>
        [SerializeField]
        private int _index = 1;
        [SerializeField]
        private int _capacity = 1;
        /// <summary>
        /// Spans are counts of cells, and UpdateView uses them directly as the sprite's local
        /// scale.
        /// </summary>
        [SerializeField]
        private int _rowSpan = 2;
        [SerializeField]
        private int _colSpan = 2;
        /// <summary>
        /// Together with _targetColor and _targetSubType, this encodes the chosen target. The
        /// defaults are the same values ParseTargetType sets for entry 1.
        /// </summary>
        [SerializeField]
        private ElementType _targetType = ElementType.Jelly;
        [SerializeField]
        private ElementColor _targetColor = ElementColor.Red;

        public LEPlank()

        {
        }

        #region Override Method

        public override string PropertyName()
        {
            return "Plank";
        }

        public override List<RectTransform> GetPropertyInfoView(bool includeTitle)
        {
            // Panel order is the base views with their title, then the target dropdown, capacity,
            // index, row span and column span.
            var list = base.GetPropertyInfoView(true);
            {
                var typeView = PropertyViewManager.Current.CreateDropdownView();
                Dropdown.DropdownEvent typeChangeEvent = new Dropdown.DropdownEvent();
                typeChangeEvent.AddListener((index) =>
                {
                    // Overwrites type, subtype and colour together so that the three stay a
                    // matching combination.
                    ParseTargetType(index);
                });
                typeView.SetView("Collection", TARGET_TYPE_STRING, GetTargetIndex(), typeChangeEvent);
                list.Add(typeView.transform as RectTransform);

                var capacityView = PropertyViewManager.Current.CreateInputView();
                System.Action<string> capacityInput = (value) =>
                {
                    // Reads the parsed number from the view and ignores the raw string passed to
                    // the callback.
                    _capacity = capacityView.numberValue;
                };

                capacityView.SetView("Capacity", _capacity.ToString(), true, capacityInput);
                list.Add(capacityView.transform as RectTransform);

                var indexView = PropertyViewManager.Current.CreateInputView();
                System.Action<string> indexInput = (value) =>
                {
                    _index = indexView.numberValue;
                };

                indexView.SetView("Index", _index.ToString(), true, indexInput);
                list.Add(indexView.transform as RectTransform);



                var rowSpanView = PropertyViewManager.Current.CreateInputView();
                System.Action<string> rowSpanInput = (value) =>
                {
                    _rowSpan = rowSpanView.numberValue;
                };

                rowSpanView.SetView("Row Span", _rowSpan.ToString(), true, rowSpanInput);
                list.Add(rowSpanView.transform as RectTransform);



                var colSpanView = PropertyViewManager.Current.CreateInputView();
                System.Action<string> colSpanInput = (value) =>
                {
                    _colSpan = colSpanView.numberValue;
                };
                colSpanView.SetView("Col Span", _colSpan.ToString(), true, colSpanInput);
                list.Add(colSpanView.transform as RectTransform);


            }
            return list;
        }

        /// <summary>
        /// Maps the stored target fields to a dropdown position. For jelly, the colour's integer
        /// value is returned unchanged. Marked jelly, cupcake and the four bomb subtypes map to the
        /// fixed entries 8 to 13. Any other combination, such as a bomb with subtype 0, is logged
        /// with its type, subtype and colour and shown as entry 1.
        /// </summary>
        private int GetTargetIndex()
        {
            if (_targetType  == ElementType.Jelly)
            {
                return (int)_targetColor;
            }
            else if (_targetType == ElementType.MarkedJelly)
            {
                return 8;
            }
            else if (_targetType == ElementType.CupCake)
            {
                return 9;
            }
            else if (_targetType == ElementType.Bomb)
            {
                if (_targetSubType == 3)
                {
                    return 10;
                }
                if (_targetSubType == 9)
                {
                    return 11;
                }
                if (_targetSubType == 6)
                {
                    return 12;
                }
                if (_targetSubType == 4)
                {
                    return 13;
                }
            }
            MTDebug.LogError($"GetTargetIndex:{{type:{_targetType}, subtype:{_targetSubType}, color:{_targetColor}}}");
            return 1;
        }

        /// <summary>
        /// The inverse of GetTargetIndex for indexes 1 to 13; for example, index 11 gives Bomb with
        /// subtype 9 and no colour. Index 0 (the "None" label) and any out-of-range index fall to
        /// the default case, so selecting "None" stores the same values as Jelly-Red.
        /// </summary>
        private void ParseTargetType(int index)
        {
            switch (index)
            {
                case 1:
                    _targetType = ElementType.Jelly;
                    _targetSubType = 0;
                    _targetColor = ElementColor.Red;
                    break;
                case 2:
                    _targetType = ElementType.Jelly;
                    _targetSubType = 0;
                    _targetColor = ElementColor.Blue;
                    break;
                case 3:
                    _targetType = ElementType.Jelly;
                    _targetSubType = 0;
                    _targetColor = ElementColor.Green;
                    break;
                case 4:
                    _targetType = ElementType.Jelly;
                    _targetSubType = 0;
                    _targetColor = ElementColor.Yellow;
                    break;
                case 5:
                    _targetType = ElementType.Jelly;
                    _targetSubType = 0;
                    _targetColor = ElementColor.Purple;
                    break;
                case 6:
                    _targetType = ElementType.Jelly;
                    _targetSubType = 0;
                    _targetColor = ElementColor.Brown;
                    break;
                case 7:
                    _targetType = ElementType.Jelly;
                    _targetSubType = 0;
                    _targetColor = ElementColor.Pink;
                    break;
                case 8:
                    _targetType = ElementType.MarkedJelly;
                    _targetSubType = 0;
                    _targetColor = ElementColor.None;
                    break;
                case 9:
                    _targetType = ElementType.CupCake;
                    _targetSubType = 0;
                    _targetColor = ElementColor.None;
                    break;
                case 10:
                    _targetType = ElementType.Bomb;
                    _targetSubType = 3;
                    _targetColor = ElementColor.None;
                    break;
                case 11:
                    _targetType = ElementType.Bomb;
                    _targetSubType = 9;
                    _targetColor = ElementColor.None;
                    break;
                case 12:
                    _targetType = ElementType.Bomb;
                    _targetSubType = 6;
                    _targetColor = ElementColor.None;
                    break;
                case 13:
                    _targetType = ElementType.Bomb;
                    _targetSubType = 4;
                    _targetColor = ElementColor.None;
                    break;
                default:
                    _targetType = ElementType.Jelly;
                    _targetSubType = 0;
                    _targetColor = ElementColor.Red;
                    break;
            }
        }

        public override bool Equals(LECellProperty other)
        {
            if (other is LEPlank)
            {
                LEPlank otherProperty = other as LEPlank;
                // Two planks are equal only when all seven fields match.
                return _index == otherProperty._index
                    && _capacity == otherProperty._capacity
                    && _rowSpan == otherProperty._rowSpan
                    && _colSpan == otherProperty._colSpan
                    && _targetType == otherProperty._targetType
                    && _targetSubType == otherProperty._targetSubType
                    && _targetColor == otherProperty._targetColor;
            }
            else
            {
                return false;
            }
        }

        public override bool CopyFrom(LECellProperty other)
        {
            // A source of any other property type copies nothing and returns false.
            var source = other as LEPlank;
            if (source == null)
            {
                return false;
            }
            _index = source._index;
            _capacity = source._capacity;
            _rowSpan = source._rowSpan;
            _colSpan = source._colSpan;
            _targetType = source._targetType;
            _targetSubType = source._targetSubType;
            _targetColor = source._targetColor;
            return base.CopyFrom(other);
        }

        public override bool CanDeserialize(MTJSONObject cellData)
        {
            // Only the presence of the "plank" key decides; its contents are not checked here.
            return cellData[JSON_KEY_MAIN] != null;
        }

        public override bool Deserialize(MTJSONObject cellData)
        {
            var dataJSONObject = cellData[JSON_KEY_MAIN];
            if (dataJSONObject != null)
            {
                // Reads the seven keys that Serialize writes, and casts the stored integers back
                // to the two enums.
                _index = dataJSONObject[JSON_KEY_INDEX].i;
                _capacity = dataJSONObject[JSON_KEY_CAPACITY].i;
                _rowSpan = dataJSONObject[JSON_KEY_ROWSPAN].i;
                _colSpan = dataJSONObject[JSON_KEY_COLSPAN].i;
                _targetType = (ElementType)dataJSONObject[JSON_KEY_TARGET_TYPE].i;
                _targetSubType = dataJSONObject[JSON_KEY_TARGET_SUBTYPE].i;
                _targetColor = (ElementColor)dataJSONObject[JSON_KEY_TARGET_COLOR].i;

                return base.Deserialize(cellData);
            }

            return false;
        }

        public override bool Serialize(MTJSONObject cellData)
        {
            MTJSONObject dataJSONObject = cellData[JSON_KEY_MAIN];
            // Reuses an existing "plank" dictionary, or creates and adds a new one when the entry
            // is missing or is not a dictionary.
            if (dataJSONObject == null || !dataJSONObject.isDict)
            {
                dataJSONObject = MTJSONObject.CreateDict();
                cellData.Add(JSON_KEY_MAIN, dataJSONObject);
            }

            dataJSONObject.Set(JSON_KEY_INDEX, _index);
            dataJSONObject.Set(JSON_KEY_CAPACITY, _capacity);
            dataJSONObject.Set(JSON_KEY_ROWSPAN, _rowSpan);
            dataJSONObject.Set(JSON_KEY_COLSPAN, _colSpan);
            // Enums are written as integers to match the casts in Deserialize.
            dataJSONObject.Set(JSON_KEY_TARGET_TYPE, (int)_targetType);
            dataJSONObject.Set(JSON_KEY_TARGET_SUBTYPE, _targetSubType);
            dataJSONObject.Set(JSON_KEY_TARGET_COLOR, (int)_targetColor);

            return base.Serialize(cellData);
        }

        public override void RemoveSelfFromCellData(MTJSONObject cellData)
        {
            cellData.Remove(JSON_KEY_MAIN);
        }
        #endregion

        #region Protected Method

        protected override void UpdateView()
        {
            SetSprite(LEAssets.current.GetSprite("LEPlank"));
            Vector3 scale = new Vector3(1f, 1f, 1f);
            // On the grid, the sprite is scaled to _colSpan by _rowSpan cells and shifted by
            // positive x and y. UI copies keep their position.
            if (!isUI)
            {
                Vector3 position = new Vector3(0f, 0f, base.transform.localPosition.z);
                scale.x = _colSpan;
                scale.y = _rowSpan;
                // The offset is half the span minus half a cell. A 2 by 2 plank sits at (0.5,
                // 0.5), a 3-wide plank at x = 1.0, and a 1 by 1 plank stays at the origin.
                position.x = scale.x / 2 - 0.5f;
                position.y = scale.y / 2 - 0.5f;
                base.transform.localPosition = position;
            }
            // Applied in both branches, so UI copies are set back to unit scale even if they were
            // scaled before.
            base.transform.localScale = scale;

            base.UpdateView();
        }
        #endregion
    }
}
