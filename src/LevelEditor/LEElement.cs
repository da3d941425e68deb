/*
 * Edits, draws and stores one element placed in a level-editor cell: its type, subtype, color, hp,
 * spans, direction, target colors and count, color group and random-bomb flags. Data comes in
 * through SetData, CopyFrom or Deserialize (from the cell's "element" JSON dict). The views built
 * by GetPropertyInfoView change it, and their callbacks write straight into the fields. Serialize
 * writes it back out, keeping only values that differ from the read defaults. UpdateView turns the
 * same fields into a sprite key, a scale and offset for multi-cell spans, a rotation and an
 * optional ID flag. Trigger types hold hp 100 lower in memory than in the file; Deserialize
 * removes that offset and Serialize adds it back.
 */
using QuabeRex.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor
{
    /// <summary>
    /// Overrides the LECellProperty hooks for name, direction, equality, property views, copying,
    /// JSON and view refresh. Every field below is marked SerializeField so Unity keeps it with the
    /// object.
    /// </summary>
    public class LEElement : LECellProperty
    {
        /// <summary>
        /// Range of steps an AddStep element can give, kept in _subType. The "Step Num" dropdown
        /// uses this range, and SetData raises any smaller subtype to the minimum.
        /// </summary>
        private const int _maxAddStep = 5;
        private const int _minAddStep = 1;

        /// <summary>
        /// Element kind; it decides which property views appear, which JSON keys are written and
        /// how the sprite key is built.
        /// </summary>
        [SerializeField]
        private ElementType _type;

        public ElementType type
        {
            get
            {
                return _type;
            }
        }

        /// <summary>
        /// Meaning depends on type: step count for AddStep, group ID for Button, status for
        /// Alternater, times or ordinal number for Clock, Door, Telephone and Lawnmower, bomb kind
        /// for Bomb.
        /// </summary>
        [SerializeField]
        private int _subType = 0;

        [SerializeField]
        private ElementColor _color = ElementColor.None;

        /// <summary>
        /// For trigger types this is the file value minus 100, so a file hp of 102 is held here as
        /// 2.
        /// </summary>
        [SerializeField]
        private int _hp = 1;

        [SerializeField]
        private int _rowSpan = 1;

        public int rowSpan
        {
            get
            {
                return _rowSpan;
            }
        }

        [SerializeField]
        private int _colSpan = 1;

        public int colSpan
        {
            get
            {
                return _colSpan;
            }
        }

        /// <summary>
        /// Index into fourDirections, or -1 when the element has no direction; equality,
        /// serialization and rotation all read this index.
        /// </summary>
        [SerializeField]
        private int _directionIndex = -1;

        public Direction direction
        {
            get
            {
                // Maps the stored index back to a Direction, with -1 read as Direction.None.
                return _directionIndex == -1 ? Direction.None : fourDirections[_directionIndex];
            }
            private set
            {
                // A value not found in fourDirections, such as Direction.None, makes IndexOf
                // return -1 and clears the direction.
                _directionIndex = Array.IndexOf<Direction>(fourDirections, value);
            }
        }

        [SerializeField]
        private ElementColor _targetColor = ElementColor.None;

        [SerializeField]
        private ElementColor _targetColor2 = ElementColor.None;//pillowBag target_color2

        [SerializeField]
        private int _targetNum = 0;

        [SerializeField]
        private int _colorGroupId = 0;

        /// <summary>
        /// One flag per random-bomb option. It is only read, edited or written when the element is
        /// a random bomb.
        /// </summary>
        [SerializeField]
        private bool[] _randomBomb = null;

        public override string PropertyName()
        {
            return "Element";
        }

        /// <summary>
        /// Replaces every editable field in one call. Direction is not touched, and the randomBomb
        /// array is kept by reference, not copied.
        /// </summary>
        public void SetData(ElementType type, int subtype = 0, ElementColor color = ElementColor.None, int hp = 1, int rowSpan = 1, int colSpan = 1, ElementColor targetColor = ElementColor.None, ElementColor targetColor2 = ElementColor.None, int targetNum = 0, int colorGroupId = 0, bool[] randomBomb = null)
        {
            _type = type;
            _subType = subtype;
            _color = color;
            _hp = hp;
            _rowSpan = rowSpan;
            _colSpan = colSpan;
            _targetColor = targetColor;
            _targetColor2 = targetColor2;
            _targetNum = targetNum;
            _colorGroupId = colorGroupId;
            _randomBomb = randomBomb;

            // The step count of an AddStep lives in the subtype, so a subtype below the smallest
            // count, 1, is replaced by it.
            if (_type == ElementType.AddStep && _subType < _minAddStep)
            {
                _subType = _minAddStep;
            }

            // The view is only redrawn once _isStarted is set, so data can be filled in before the
            // object has started.
            if (_isStarted)
            {
                UpdateView();
            }
        }

        /// <summary>
        /// Only elements that already have a direction can be turned. A None request, or an element
        /// whose index is -1, returns false without a change, so this method never gives a
        /// direction to an element that lacks one.
        /// </summary>
        public override bool UpdateDirection(Direction direction, bool isOut, bool reset)
        {
            if (direction == Direction.None || _directionIndex == -1)
            {
                return false;
            }
            int index = _directionIndex;
            this.direction = direction;
            // True only when the stored index actually moved, so a redraw is skipped when the same
            // direction is applied again.
            bool ret = _directionIndex != index;
            if (ret && _isStarted)
            {
                UpdateView();
            }
            return ret;
        }

        /// <summary>
        /// Two elements are equal only if every element field matches, including direction index
        /// and the random-bomb flags compared entry by entry; any other property type is never
        /// equal.
        /// </summary>
        public override bool Equals(LECellProperty other)
        {
            if (!(other is LEElement))
            {
                return false;
            }
            LEElement o = (LEElement)other;
            return o._type == _type
                && o._subType == _subType
                && o._color == _color
                && o._hp == _hp
                && o._rowSpan == _rowSpan
                && o._colSpan == _colSpan
                && o._directionIndex == _directionIndex
                && o._targetColor == _targetColor
                && o._targetColor2 == _targetColor2
                && o._targetNum == _targetNum
                && o._colorGroupId == _colorGroupId
                && EqualsRandomBomb(o);
        }

        /// <summary>
        /// Both arrays null counts as equal, and exactly one null does not. Otherwise lengths and
        /// then each flag must match; for example [true,false] against [true,true] fails at index
        /// 1.
        /// </summary>
        private bool EqualsRandomBomb(LEElement otherElement)
        {
            if (_randomBomb == null && otherElement._randomBomb == null)
            {
                return true;
            }

            if (_randomBomb != null && otherElement._randomBomb != null)
            {
                if (_randomBomb.Length != otherElement._randomBomb.Length)
                {
                    return false;
                }

                for (int i = 0; i < _randomBomb.Length; i++)
                {
                    if (_randomBomb[i] != otherElement._randomBomb[i])
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the editor widgets for this element. Each widget's callback writes the edited
        /// value straight into the matching field, so the rows shown and the fields they change
        /// depend on _type and sometimes _subType.
        /// </summary>
        public override List<RectTransform> GetPropertyInfoView(bool includeTitle)
        {
            // The title is always requested here. The end of the method can then drop it when the
            // caller asked for no title and nothing else was added.
            List<RectTransform> ret = base.GetPropertyInfoView(true);

            //add element HP
            if (_type != ElementType.Umbrella && _type != ElementType.Lamp && _type != ElementType.CuckooClock)
            {
                // A Lawnmower's hp is edited as a free number labeled "Capacity" instead of
                // through the HP range dropdown.
                if (_type == ElementType.Lawnmower)
                {
                    PropertyInputView hpView = PropertyViewManager.Current.CreateInputView();
                    Action<string> onHPChanged = (string value) =>
                    {
                        _hp = hpView.numberValue;
                    };
                    hpView.SetView("Capacity", _hp.ToString(), true, onHPChanged);
                    ret.Add(hpView.transform as RectTransform);
                }
                else
                {
                    // The lowest HP differs by type: 0 for triggers (their file value is 100
                    // higher), 3 for Door, and 1 for all others.
                    int minHP = isTrigger(_type) ? 0 : 1;
                    if (_type == ElementType.Door)
                    {
                        minHP = 3;
                    }
                    int maxHP = GameConfig.GetMaxHP(_type, _subType);
                    // The dropdown only appears when there is more than one value to pick, and its
                    // index is an offset from minHP. For a Door with maxHP 5, the current hp 4
                    // shows as index 1, and picking index 2 stores 5.
                    if (maxHP > minHP)
                    {
                        PropertyDropdownView hpView = PropertyViewManager.Current.CreateDropdownView();
                        Dropdown.DropdownEvent onHPChanged = new Dropdown.DropdownEvent();
                        onHPChanged.AddListener((int index) =>
                        {
                            _hp = minHP + index;
                        });
                        hpView.SetView("HP", minHP, maxHP, _hp - minHP, onHPChanged);
                        ret.Add(hpView.transform as RectTransform);
                    }
                }
            }

            // For a Button the typed group ID is stored in _subType. That same value is later
            // drawn as the ID flag in UpdateView.
            if (_type == ElementType.Button)
            {
                PropertyInputView buttonGroupIdView = PropertyViewManager.Current.CreateInputView();
                Action<string> OnButtonGroupIdChanged = (string value) =>
                {
                    _subType = buttonGroupIdView.numberValue;
                };
                buttonGroupIdView.SetView("Group ID", _subType.ToString(), true, OnButtonGroupIdChanged);
                ret.Add(buttonGroupIdView.transform as RectTransform);
            }

            // Both span views are declared before either exists, so each Book span callback can
            // reach the other view.
            PropertyInputView rowSpanView = null;
            PropertyInputView colSpanView = null;
            if (_type == ElementType.Book)
            {
                //add book rowSpan
                rowSpanView = PropertyViewManager.Current.CreateInputView();
                Action<string> onRowSpanChanged = (string value) =>
                {
                    // Stores the typed number as the row span. The checks after it rewrite the
                    // input text of whichever span field now shows a number different from its
                    // stored span.
                    _rowSpan = rowSpanView.numberValue;
                    if (rowSpanView.numberValue != _rowSpan)
                    {
                        rowSpanView.SetInputValue(_rowSpan.ToString());
                    }
                    else if (colSpanView.numberValue != _colSpan)
                    {
                        colSpanView.SetInputValue(_colSpan.ToString());
                    }
                };
                rowSpanView.SetView("Row Span", _rowSpan.ToString(), true, onRowSpanChanged);
                ret.Add(rowSpanView.transform as RectTransform);
            }

            if (_type == ElementType.Book)
            {
                //add book colSpan
                colSpanView = PropertyViewManager.Current.CreateInputView();
                Action<string> onColSpanChanged = (string value) =>
                {
                    // Mirror of the row-span callback: stores the column span first, then
                    // refreshes whichever span input differs from its field.
                    _colSpan = colSpanView.numberValue;
                    if (colSpanView.numberValue != _colSpan)
                    {
                        colSpanView.SetInputValue(_colSpan.ToString());
                    }
                    else if (rowSpanView.numberValue != _rowSpan)
                    {
                        rowSpanView.SetInputValue(_rowSpan.ToString());
                    }
                };
                colSpanView.SetView("Col Span", _colSpan.ToString(), true, onColSpanChanged);
                ret.Add(colSpanView.transform as RectTransform);
            }

            if (_type == ElementType.Book)
            {
                //add Book target color
                PropertyDropdownView targetColorView = PropertyViewManager.Current.CreateDropdownView();
                Dropdown.DropdownEvent onTargetColorChanged = new Dropdown.DropdownEvent();
                onTargetColorChanged.AddListener((int index) =>
                {
                    _targetColor = (ElementColor)index;
                });
                targetColorView.SetView("Target Color", _elementColorSgtring, (int)_targetColor, onTargetColorChanged);
                ret.Add(targetColorView.transform as RectTransform);

                //add target number
                PropertyInputView targetNumView = PropertyViewManager.Current.CreateInputView();
                Action<string> onTargetNumChanged = (string value) =>
                {
                    _targetNum = targetNumView.numberValue;
                    if (targetNumView.numberValue != _targetNum)
                    {
                        targetNumView.SetInputValue(_targetNum.ToString());
                    }
                };
                targetNumView.SetView("Target Num", _targetNum.ToString(), true, onTargetNumChanged);
                ret.Add(targetNumView.transform as RectTransform);
            }
            else if (_type == ElementType.PillowBag)
            {
                //add pillow bag col span
                PropertyDropdownView colSpanDropdownView = PropertyViewManager.Current.CreateDropdownView();
                Dropdown.DropdownEvent onColSpanChanged = new Dropdown.DropdownEvent();
                onColSpanChanged.AddListener((int index) =>
                {
                    // PillowBag widths run from 3 to 5, so the dropdown index maps as 0→3, 1→4,
                    // 2→5.
                    _colSpan = index + 3;
                });
                string[] options = new string[] { "3", "4", "5" };
                // Raises a smaller stored span to 3 so the selected index is never negative.
                // Opening the panel alone changes a span of 1 to 3.
                _colSpan = Mathf.Max(3, _colSpan);
                colSpanDropdownView.SetView("Col Span", options, _colSpan - 3, onColSpanChanged);
                ret.Add(colSpanDropdownView.transform as RectTransform);

                //add pillow bag target color
                PropertyDropdownView targetColorView = PropertyViewManager.Current.CreateDropdownView();
                Dropdown.DropdownEvent onTargetColorChanged = new Dropdown.DropdownEvent();
                onTargetColorChanged.AddListener((int index) =>
                {
                    // The first target color list has no None entry, so index 0 is Red's slot
                    // after the +1 shift. A None color is replaced by Red below before the index
                    // is computed.
                    _targetColor = (ElementColor)(index + 1);
                });
                if (_targetColor == ElementColor.None)
                {
                    _targetColor = ElementColor.Red;
                }
                targetColorView.SetView("Target Color", _elementColorsStringNoNone, (int)_targetColor - 1, onTargetColorChanged);
                ret.Add(targetColorView.transform as RectTransform);

                //add pillow bag target color2
                PropertyDropdownView targetColorView2 = PropertyViewManager.Current.CreateDropdownView();
                Dropdown.DropdownEvent onTargetColorChanged2 = new Dropdown.DropdownEvent();
                onTargetColorChanged2.AddListener((int index) =>
                {
                    // The second target color uses the full color list, so it can stay None.
                    _targetColor2 = (ElementColor)index;
                });
                targetColorView2.SetView("Target Color2", _elementColorSgtring, (int)_targetColor2, onTargetColorChanged2);
                ret.Add(targetColorView2.transform as RectTransform);

                //add pillow bag target num
                PropertyInputView targetNumView = PropertyViewManager.Current.CreateInputView();
                Action<string> onTargetNumChanged = (string value) =>
                {
                    _targetNum = targetNumView.numberValue;
                    if (targetNumView.numberValue != _targetNum)
                    {
                        targetNumView.SetInputValue(_targetNum.ToString());
                    }
                };
                targetNumView.SetView("Capacity", _targetNum.ToString(), true, onTargetNumChanged);
                ret.Add(targetNumView.transform as RectTransform);
            }
            else if (_type == ElementType.AddStep)
            {
                //add AddStep add hp
                PropertyDropdownView hpView = PropertyViewManager.Current.CreateDropdownView();
                Dropdown.DropdownEvent onHPChanged = new Dropdown.DropdownEvent();
                onHPChanged.AddListener((int index) =>
                {
                    // The index maps to a step count from 1 upward: index 0 gives 1 step and index
                    // 4 gives 5. SetData keeps _subType at least 1, so _subType - 1 is never
                    // negative.
                    _subType = index + 1;
                });
                hpView.SetView("Step Num", _minAddStep, _maxAddStep, _subType - 1, onHPChanged);
                ret.Add(hpView.transform as RectTransform);
            }
            //add color group id for color appliance jelly
            else if (_type == ElementType.Jelly && _subType == 1)
            {
                // Only a Jelly with subtype 1 gets a color group, chosen from 0 to 10. Serialize
                // writes that group and CreateSprite adds it to the key.
                PropertyDropdownView colorGroupId = PropertyViewManager.Current.CreateDropdownView();
                Dropdown.DropdownEvent OnColorGroupIDChanged = new Dropdown.DropdownEvent();
                OnColorGroupIDChanged.AddListener((int index) =>
                {
                    _colorGroupId = index;
                });
                colorGroupId.SetView("Target Color", 0, 10, _colorGroupId, OnColorGroupIDChanged);
                ret.Add(colorGroupId.transform as RectTransform);
            }
            else if (_type == ElementType.Climber)
            {
                PropertyDropdownView colorView = PropertyViewManager.Current.CreateDropdownView();
                Dropdown.DropdownEvent onColorChanged = new Dropdown.DropdownEvent();
                // The Climber choice is labeled as a target color but is stored as the element's
                // own color. CreateSprite then uses its numeric value in the sprite key.
                onColorChanged.AddListener((int index) =>
                {
                    _color = (ElementColor)index;
                });
                colorView.SetView("Target Color", LECellProperty._elementColorSgtring, (int)_color, onColorChanged);
                ret.Add(colorView.transform as RectTransform);
            }
            else if (_type == ElementType.Alternater)
            {
                PropertyDropdownView statusViw = PropertyViewManager.Current.CreateDropdownView();
                Dropdown.DropdownEvent onStatusChanged = new Dropdown.DropdownEvent();
                // The Alternater status is the subtype itself: 0 and 1 select the closed and open
                // sprites in CreateSprite.
                onStatusChanged.AddListener((int index) =>
                {
                    _subType = index;
                });
                statusViw.SetView("Status", LECellProperty._alternaterStatusString, _subType, onStatusChanged);
                ret.Add(statusViw.transform as RectTransform);
            }
            else if (_type == ElementType.Lock
                || _type == ElementType.Clock
                || _type == ElementType.Key
                || _type == ElementType.Lawnmower)
            {
                PropertyDropdownView colorView = PropertyViewManager.Current.CreateDropdownView();
                Dropdown.DropdownEvent onColorChanged = new Dropdown.DropdownEvent();
                onColorChanged.AddListener((int index) =>
                {
                    _color = (ElementColor)index;
                });
                colorView.SetView("Color", LECellProperty._elementColorSgtring, (int)_color, onColorChanged);
                ret.Add(colorView.transform as RectTransform);
            }

            // Clock, Door, Telephone and Lawnmower get a free number input for their subtype.
            // These are also types whose subtype is drawn as an ID flag and left out of the
            // generic sprite key.
            string subtypeStr = null;
            if (_type == ElementType.Clock)
            {
                subtypeStr = "Times";
            }
            else if (_type == ElementType.Door || _type == ElementType.Telephone || _type == ElementType.Lawnmower)
            {
                subtypeStr = "Ordinal Number";
            }
            if (subtypeStr != null)
            {
                PropertyInputView subtypeView = PropertyViewManager.Current.CreateInputView();
                Action<string> onSubtypeChanged = (string value) =>
                {
                    _subType = subtypeView.numberValue;
                };
                subtypeView.SetView(subtypeStr, _subType.ToString(), true, onSubtypeChanged);
                ret.Add(subtypeView.transform as RectTransform);
            }

            if (IsRandomBomb())
            {
                // One toggle per flag, each showing the bomb sprite for that slot.
                for (int i = 0; i < _randomBomb.Length; i++)
                {
                    PropertyImageToggleView randomBombView = PropertyViewManager.Current.CreateImageToggleView();
                    Toggle.ToggleEvent onToggled = new Toggle.ToggleEvent();
                    // Copies the loop counter so each toggle's callback writes its own slot and
                    // not the final value of i.
                    int index = i;
                    onToggled.AddListener((bool arg0) => { _randomBomb[index] = arg0; });
                    randomBombView.SetView(LEAssets.current.GetElementSprite(ElementType.Bomb, ((int)GameConfig.GetRandomBombBaseIndex(i)).ToString()), _randomBomb[i], onToggled);
                    ret.Add(randomBombView.transform as RectTransform);
                }
            }

            // With no title wanted and a single view in the list, that view is destroyed and an
            // empty list is returned, so the caller gets nothing for an element with no editable
            // rows.
            if(!includeTitle && ret.Count == 1)
            {
                Destroy(ret[0].gameObject);
                ret.Clear();
            }

            return ret;
        }

        /// <summary>
        /// Copies every element field, including direction. The random-bomb flags get a new array
        /// so toggling one element's flags never changes the other's. The base class copies its own
        /// part after that.
        /// </summary>
        public override bool CopyFrom(LECellProperty other)
        {
            LEElement otherElement = other as LEElement;
            if (otherElement == null)
            {
                return false;
            }
            _type = otherElement._type;
            _subType = otherElement._subType;
            _color = otherElement._color;
            _hp = otherElement._hp;
            _rowSpan = otherElement._rowSpan;
            _colSpan = otherElement._colSpan;
            _directionIndex = otherElement._directionIndex;
            _targetColor = otherElement._targetColor;
            _targetColor2 = otherElement._targetColor2;
            _targetNum = otherElement._targetNum;
            _colorGroupId = otherElement._colorGroupId;
            if (otherElement._randomBomb == null)
            {
                _randomBomb = null;
            }
            else
            {
                _randomBomb = new bool[otherElement._randomBomb.Length];
                otherElement._randomBomb.CopyTo(_randomBomb, 0);
            }
            return base.CopyFrom(other);
        }

        public override bool CanDeserialize(MTJSONObject cellData)
        {
            // Any cell JSON with an "element" entry is claimed by this property.
            return cellData["element"] != null;
        }

        /// <summary>
        /// Fills the fields from the cell's "element" dict. Missing keys fall back to the same
        /// defaults that Serialize leaves out, so an omitted key and a default value read back the
        /// same.
        /// </summary>
        public override bool Deserialize(MTJSONObject cellData)
        {
            MTJSONObject element = cellData["element"];
            if (element != null)
            {
                _type = (ElementType)element["type"].i;
                _subType = element.GetInt("subType", 0);
                _color = (ElementColor)element.GetInt("color", 0);
                if (_type == ElementType.Bomb)
                {
                    // A Bomb's color is cleared whatever the file says.
                    _color = ElementColor.None;
                }
                _hp = element.GetInt("hp", 1);
                // Removes the 100 offset that trigger hp carries in the file. A stored 100 becomes
                // 0, and a missing hp (default 1) becomes -99.
                if (isTrigger(_type))
                {
                    _hp -= 100;
                }
                _rowSpan = element.GetInt("rowSpan", 1);
                _colSpan = element.GetInt("colSpan", 1);
                // The stored Direction is converted into an index into fourDirections by
                // GetFourDirectionIndex.
                _directionIndex = GetFourDirectionIndex((Direction)element.GetInt("direction", 0));
                _targetColor = (ElementColor)element.GetInt("targetColor", 0);
                _targetColor2 = (ElementColor)element.GetInt("targetColor2", 0);
                _targetNum = element.GetInt("targetNum", 0);
                _colorGroupId = element.GetInt("colorGroupId", 0);
                if (IsRandomBomb())
                {
                    // For a random bomb the dict must hold a "randomBomb" list. Each entry's bool
                    // becomes one flag, so the array length follows the file.
                    List<MTJSONObject> list = element.dict["randomBomb"].list;
                    _randomBomb = new bool[list.Count];
                    for (int i = 0; i < _randomBomb.Length; i++)
                    {
                        _randomBomb[i] = list[i].b;
                    }
                }
                // The base class reads its own data only after the element fields are set; a cell
                // with no element returns false and changes nothing.
                return base.Deserialize(cellData);
            }
            return false;
        }

        /// <summary>
        /// A random bomb is a Bomb whose subtype equals BombType.RandomBomb; only these carry the
        /// flag array.
        /// </summary>
        private bool IsRandomBomb()
        {
            return _type == ElementType.Bomb && _subType == (int)BombType.RandomBomb;
        }

        /// <summary>
        /// Writes into the existing "element" dict, or puts a new dict in its place when the entry
        /// is missing or not a dict. Each key is set when its value differs from the default and
        /// removed otherwise, so old keys in a reused dict do not survive a change back to the
        /// default.
        /// </summary>
        public override bool Serialize(MTJSONObject cellData)
        {
            MTJSONObject element = cellData["element"];
            if (element == null || !element.isDict)
            {
                element = MTJSONObject.CreateDict();
                cellData.Add("element", element);
            }
            element.Set("type", (int)_type, true);
            if (_subType > 0)
            {
                element.Set("subType", _subType, true);
            }
            else
            {
                element.Remove("subType");
            }
            if (_color != ElementColor.None)
            {
                element.Set("color", (int)_color, true);
            }
            else
            {
                element.Remove("color");
            }
            // Adds back the trigger offset before the size check. A trigger with in-memory hp 0 is
            // written as 100, while a plain element with hp 1 writes no key.
            int realHP = _hp;
            if (isTrigger(_type))
            {
                realHP += 100;
            }
            if (realHP > 1)
            {
                element.Set("hp", realHP, true);
            }
            else
            {
                element.Remove("hp");
            }
            if (_rowSpan > 1)
            {
                element.Set("rowSpan", _rowSpan, true);
            }
            else
            {
                element.Remove("rowSpan");
            }
            if (_colSpan > 1)
            {
                element.Set("colSpan", _colSpan, true);
            }
            else
            {
                element.Remove("colSpan");
            }
            if (_directionIndex != -1)
            {
                element.Set("direction", (int)fourDirections[_directionIndex], true);
            }
            else
            {
                element.Remove("direction");
            }
            // The two target colors and the count are kept or removed as a group. A target count
            // is dropped when both colors are None, and once either color is set all three keys
            // are written.
            if (_targetColor != ElementColor.None || _targetColor2 != ElementColor.None)
            {
                element.Set("targetColor", (int)_targetColor, true);
                element.Set("targetColor2", (int)_targetColor2, true);
                element.Set("targetNum", _targetNum, true);
            }
            else
            {
                element.Remove("targetColor");
                element.Remove("targetColor2");
                element.Remove("targetNum");
            }
            // Matches the view and sprite rule: only a Jelly with subtype 1 carries a color group.
            if (_type == ElementType.Jelly && _subType == 1)
            {
                element.Set("colorGroupId", _colorGroupId, true);
            }
            else
            {
                element.Remove("colorGroupId");
            }
            if (IsRandomBomb())
            {
                // The flags are written as a JSON list in array order, the same order Deserialize
                // reads them back.
                MTJSONObject randomBombList = MTJSONObject.CreateList();
                for (int i = 0; i < _randomBomb.Length; i++)
                {
                    randomBombList.Add(_randomBomb[i]);
                }
                element.Set("randomBomb", randomBombList, true);
            }
            return base.Serialize(cellData);
        }

        public override void RemoveSelfFromCellData(MTJSONObject cellData)
        {
            // Drops the whole element entry from the cell JSON.
            cellData.Remove("element");
        }

        /// <summary>
        /// Matches only on type, subtype and color; hp, spans, direction and targets are ignored.
        /// </summary>
        public bool IsSameType(ElementConfig config)
        {
            return _type == config.type
                && _subType == config.subType
                && _color == config.color;
        }

        /// <summary>
        /// Builds an asset key from the type name plus suffixes. The suffixes depend on the type
        /// and can use hp, subtype, color, color group and the cell's collection. For example, an
        /// AntiqueBox with hp 1 on a cell holding an Antique collection gives "AntiqueBox_1_has",
        /// and with hp 2 gives "AntiqueBox_2".
        /// </summary>
        private Sprite CreateSprite()
        {
            string key = _type.ToString();
            if (_type == ElementType.AntiqueBox)
            {
                key += "_" + _hp;

                // Reads the collection from the same cell view, so the box sprite depends on
                // another property of the cell as well as its own fields.
                LECollection col = cellView.GetProperty<LECollection>();
                if (_hp == 1 && col != null && col.type == CollectionType.Antique)
                {
                    key += "_has";
                }
            }
            else if (_type == ElementType.Stone)
            {
                key += "_" + _hp;
            }
            else if (_type == ElementType.MiceBox)
            {
                key += "_" + _hp;

                LECollection col = cellView.GetProperty<LECollection>();
                if (col != null && col.type == CollectionType.Mice)
                {
                    key += "_has";
                }
                else
                {
                    key += "_none";
                }
            }
            else if (_type == ElementType.AddStep)
            {
                key += "_" + _subType;
            }
            else if (_type == ElementType.Climber)
            {
                key += "_" + (int)_color;
            }
            else if (_type == ElementType.Alternater)
            {
                if (_subType == 0)
                {
                    key += "_closed";
                }
                else if (_subType == 1)
                {
                    key += "_open";
                }
            }
            else if (_type == ElementType.Mushroom)
            {
                if (_subType == 0)
                {
                    key += "_normal";
                }
                else if (_subType == 1)
                {
                    key += "_little";
                }
            }
            else if (_type == ElementType.TrainCarriage)
            {
                // Train types use fixed keys that ignore all fields.
                key = "LETrainHead";
            }
            else if (_type == ElementType.TrainTicket)
            {
                key = "LETrainTicket";
            }
            else if (_type == ElementType.TrainStation)
            {
                key = "LETrainStation";
            }
            else if (_type == ElementType.Bomb && _subType == (int)BombType.BigBomb2x2)
            {
                // The 2x2 big bomb replaces the type name with the bomb kind, giving for example
                // "BigBomb2x2_2" for hp 2.
                key = BombType.BigBomb2x2.ToString() + "_" + _hp;
            }
            else if (_type == ElementType.CottonCandyCreator || _type == ElementType.ColorCopier || _type == ElementType.EndlessWell)
            {
                //do nothing
            }
            else
            {
                // The generic key is type, then subtype when above 0, then color name, then hp,
                // then the color group for color-group Jelly. A Jelly with subtype 1, color Red,
                // hp 2 and group 3 gives "Jelly_1_Red_2_3". The subtype is left out for the five
                // types whose subtype is drawn as an ID flag.
                if (_subType > 0 && _type != ElementType.Button && _type != ElementType.Clock
                    && _type != ElementType.Door && _type != ElementType.Telephone && _type != ElementType.Lawnmower)
                {
                    key += "_" + _subType;
                }
                key += "_" + _color.ToString();

                // The Lawnmower's hp is its capacity and does not change its sprite.
                if (_type != ElementType.Lawnmower)
                    key += "_" + _hp;

                if (_type == ElementType.Jelly && _subType == 1)
                {
                    key += "_" + _colorGroupId;
                }
            }

            return LEAssets.current.GetSprite(key);
        }

        /// <summary>
        /// Redraws the element from its current fields. Callers run it after data changes once the
        /// object has started.
        /// </summary>
        protected override void UpdateView()
        {
            SetSprite(CreateSprite());

            Vector3 localScale = new Vector3(1, 1, 1);
            // In the scene the view is stretched over its span and shifted by half the extra size,
            // so it grows right and up from its own cell. colSpan 3 and rowSpan 2 give scale (3,2)
            // and position (1,0.5), and z is kept. UI views keep scale 1 and their position.
            if (!isUI)
            {
                Vector3 localPosition = new Vector3(0, 0, transform.localPosition.z);
                localScale.x = _colSpan;
                localScale.y = _rowSpan;
                localPosition.x = localScale.x / 2f - 0.5f;
                localPosition.y = localScale.y / 2f - 0.5f;
                transform.localPosition = localPosition;
            }
            transform.localScale = localScale;

            Vector3 localEulerAngles = new Vector3(0, 0, 0);
            // Right and None both leave the element unrotated. Up, Left and Down turn it by 90,
            // 180 and 270 degrees about z.
            switch (direction)
            {
                case Direction.Up:
                    localEulerAngles.z = 90f;
                    break;
                case Direction.Left:
                    localEulerAngles.z = 180f;
                    break;
                case Direction.Down:
                    localEulerAngles.z = 270f;
                    break;
                default:
                    localEulerAngles.z = 0;
                    break;
            }
            transform.localEulerAngles = localEulerAngles;

            // Scene views of these five types show their subtype as a number flag placed with a
            // tiny negative z. Button and Door put it toward the bottom-right, and Clock uses a
            // smaller offset.
            if (!isUI && (_type == ElementType.Button || _type == ElementType.Clock
                || _type == ElementType.Door || _type == ElementType.Telephone || _type == ElementType.Lawnmower))
            {
                Vector3 localOffset = new Vector3(0, 0, -0.00001f);
                if (_type == ElementType.Button || _type == ElementType.Door)
                {
                    localOffset.x = 0.25f;
                    localOffset.y = -0.25f;
                }
                else if (_type == ElementType.Clock)
                {
                    localOffset.x = -0.06f;
                    localOffset.y = -0.01f;
                }
                AddIDFlag(_subType, transform, localOffset);
            }
            else
            {
                // Any other case removes the flag, so a flag is cleared when the type changes or
                // the view is a UI view.
                RemoveIDFlag(transform);
            }

            // The base refresh runs last, after sprite, transform and flag are set.
            base.UpdateView();
        }
    }
}
