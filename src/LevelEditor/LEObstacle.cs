/*
 * Level-editor cell property that describes an obstacle by its type, hit points, color and an
 * integer sub type. It reads and writes these fields in the "obstacle" sub-object of a cell's JSON
 * and builds dropdown rows that edit the fields in place. It also picks its sprite from a name
 * built from the same fields. For container obstacles the panel also edits a grid-wide target
 * count, and a delegate hooked to the main UI's showDetailEvent refreshes that part of the panel;
 * the delegate is unhooked before each rehook and on disable.
 */
using System;
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor
{
    public class LEObstacle : LECellProperty
    {
        [SerializeField]
        private ObstacleType _type;
        [SerializeField]
        private int _hp = 1;
        [SerializeField]
        private ElementColor _color;

        /// <summary>
        /// Only container obstacles read this in this class: 0 is "Inevitable" and 1 is "Possible",
        /// which is also used as the sprite's "Random" suffix.
        /// </summary>
        [SerializeField]
        private int _subType;

        /// <summary>
        /// Refresh callback for the container panel, kept so the same instance can later be removed
        /// from showDetailEvent; it stays null until a container panel has been built.
        /// </summary>
        private Action _showDetailDelegate;
        
        public ObstacleType obstacleType
        {
            get
            {
                return _type;
            }
        }
        
        public int subType
        {
            get
            {
                return _subType;
            }
        }
        
        public int hp
        {
            get
            {
                return _hp;
            }
        }
        
        public override string PropertyName()
        {
            return "Obstacle";
        }
        
        /// <summary>
        /// Equal only when all four serialized fields match; any other property type compares
        /// unequal.
        /// </summary>
        public override bool Equals(LECellProperty other)
        {
            if (other is LEObstacle)
            {
                var castedOther = other as LEObstacle;
                return castedOther._type == _type && castedOther._color == _color && castedOther._hp == _hp &&
                       castedOther._subType == _subType;
            }
            return false;
        }
        
        /// <summary>
        /// A color row appears only for Chain obstacles, and an HP row only when GameConfig's max
        /// HP for the type is above 1. Each dropdown listener writes straight into the field, so
        /// edits take effect without a separate apply step.
        /// </summary>
        public override List<RectTransform> GetPropertyInfoView(bool includeTitle)
        {
            PropertyDropdownView colorView = null;
            if (_type == ObstacleType.Chain)
            {
                colorView = PropertyViewManager.Current.CreateDropdownView();
                var dropdownEvent = new Dropdown.DropdownEvent();
                dropdownEvent.AddListener((index) =>
                {
                    _color = (ElementColor)index;
                });
                colorView.SetView("Color", _elementColorSgtring, (int)_color, dropdownEvent);
            }
            PropertyDropdownView hpView = null;
            var maxHP = GameConfig.GetMaxHP(_type);
            if (maxHP > 1)
            {
                hpView = PropertyViewManager.Current.CreateDropdownView();
                var dropdownEventHP = new Dropdown.DropdownEvent();
                dropdownEventHP.AddListener((index) =>
                {
                    // Dropdown indices start at 0 while HP starts at 1, so index 2 stores hp 3;
                    // for the same reason the view below is given _hp - 1 as its selected index.
                    _hp = 1 + index;
                });
                hpView.SetView("HP", 1, maxHP, _hp - 1, dropdownEventHP);
            }
            // The caller's includeTitle is overwritten, so the base title is requested only when
            // at least one extra row exists.
            includeTitle = hpView != null || colorView != null;
            var views = base.GetPropertyInfoView(includeTitle);
            if (colorView != null)
            {
                views.Add(colorView.transform as RectTransform);
            }
            if (hpView != null)
            {
                views.Add(hpView.transform as RectTransform);
            }
            if (_type == ObstacleType.Container)
            {
                // The total shown in the label is also the upper bound of the target-count
                // dropdown, so choosing index k stores a target count of k, between 0 and the
                // total.
                int totalCount = LevelEditorController.current.grid.GetObstacleCount(ObstacleType.Container, 1);
                int targetPossibleCount = LevelEditorController.current.grid.model.possibleContainerTargetCount;
                PropertyTitleView totalTitleView =
                    PropertyViewManager.Current.CreatePropertyTitleView("Total Possible:" + totalCount);
                PropertyDropdownView possibleCountView = PropertyViewManager.Current.CreateDropdownView();
                Dropdown.DropdownEvent dropdownEventCountPossible = new Dropdown.DropdownEvent();
                dropdownEventCountPossible.AddListener((index) =>
                {
                    // The target count lives on the grid model and is shared by the level; this
                    // obstacle does not hold it.
                    LevelEditorController.current.grid.model.possibleContainerTargetCount = index;
                });
                possibleCountView.SetView("Target Count", 0, totalCount,
                    targetPossibleCount, dropdownEventCountPossible);
                var stringList = new List<string>();
                stringList.Add("Inevitable");
                stringList.Add("Possible");
                var dropdownEvent = new Dropdown.DropdownEvent();
                LevelEditorController.current.grid.model.UpdatePossibleContainerTargetCount();
                // Drops the delegate from any earlier build before replacing it, so repeated panel
                // builds do not stack callbacks that point at old views.
                LevelEditorController.current.mainUI.showDetailEvent -= _showDetailDelegate;
                // The closure re-queries the grid each time it runs, so the label and the dropdown
                // bound follow containers added or removed after the panel was built.
                _showDetailDelegate = () =>
                {
                    totalCount = LevelEditorController.current.grid.GetObstacleCount(ObstacleType.Container, 1);
                    targetPossibleCount = LevelEditorController.current.grid.model.possibleContainerTargetCount;
                    totalTitleView.SetView("Total Possible:" + totalCount);
                    possibleCountView.SetView("Target Count", 0, totalCount,
                        targetPossibleCount, dropdownEventCountPossible);
                    if(_subType == 0)
                    {
                        totalTitleView.gameObject.SetActive(false);
                        possibleCountView.gameObject.SetActive(false);
                    }
                    else
                    {
                        totalTitleView.gameObject.SetActive(true);
                        possibleCountView.gameObject.SetActive(true);
                    }
                };
                LevelEditorController.current.mainUI.showDetailEvent += _showDetailDelegate;
                dropdownEvent.AddListener((index) =>
                {
                    _subType = index;
                    // Calling the delegate directly applies the new sub type's visibility at once
                    // instead of waiting for showDetailEvent.
                    _showDetailDelegate();
                });
                var possibleView = PropertyViewManager.Current.CreateDropdownView();
                possibleView.SetView("Random", stringList, _subType, dropdownEvent);
                views.Add(possibleView.transform as RectTransform);
                views.Add(totalTitleView.transform as RectTransform);
                views.Add(possibleCountView.transform as RectTransform);
                // The initial visibility follows the same rule as the delegate: the count rows are
                // hidden while the sub type is 0.
                if (_subType == 0)
                {
                    totalTitleView.gameObject.SetActive(false);
                    possibleCountView.gameObject.SetActive(false);
                }
                else
                {
                    totalTitleView.gameObject.SetActive(true);
                    possibleCountView.gameObject.SetActive(true);
                }
            }
            return views;
        }

        private void OnDisable()
        {
            // Each link is checked, so a disable during teardown, when the controller or its UI
            // may already be gone, skips the unhook.
            if (_showDetailDelegate != null && LevelEditorController.current != null && LevelEditorController.current.mainUI != null && LevelEditorController.current.mainUI.showDetailEvent != null)
            {
                LevelEditorController.current.mainUI.showDetailEvent -= _showDetailDelegate;
            }
        }
        
        /// <summary>
        /// A non-obstacle returns false and leaves every field untouched; otherwise all four fields
        /// are copied before base copies the rest.
        /// </summary>
        public override bool CopyFrom(LECellProperty other)
        {
            var castedOther = other as LEObstacle;
            if (castedOther == null)
            {
                return false;
            }
            _type = castedOther._type;
            _color = castedOther._color;
            _hp = castedOther._hp;
            _subType = castedOther._subType;
            return base.CopyFrom(other);
        }

        public override bool CanDeserialize(MTJSONObject cellData)
        {
            // Only the presence of the "obstacle" key is checked, not its contents.
            return cellData["obstacle"] != null;
        }
        
        public override bool Deserialize(MTJSONObject cellData)
        {
            MTJSONObject data = cellData["obstacle"];
            if (data != null)
            {
                // Type is read directly, while color, hp and subType fall back to 0, 1 and 0.
                // These are the same values that Serialize omits.
                _type = (ObstacleType)data["type"].i;
                _color = (ElementColor)data.GetInt("color", 0);
                _hp = data.GetInt("hp", 1);
                _subType = data.GetInt("subType", 0);
                return base.Deserialize(cellData);
            }
            return false;
        }

        public override bool Serialize(MTJSONObject cellData)
        {
            MTJSONObject data = cellData["obstacle"];
            // A fresh dict is made when the key is absent or holds a non-dict value.
            if (data == null || !data.isDict)
            {
                data = MTJSONObject.CreateDict();
                cellData.Add("obstacle", data);
            }
            data.Set("type", (int)_type);
            // Default values are removed instead of written, which keeps the JSON minimal. For
            // example, hp 1 is stored as no "hp" key, and Deserialize reads it back as 1.
            if (_color != default(ElementColor))
            {
                data.Set("color", (int)_color);
            }
            else
            {
                data.Remove("color");
            }
            if (_hp > 1)
            {
                data.Set("hp", _hp);
            }
            else
            {
                data.Remove("hp");
            }
            if (_subType > 0)
            {
                data.Set("subType", _subType);
            }
            else
            {
                data.Remove("subType");
            }
            return base.Serialize(cellData);
        }

        public override void RemoveSelfFromCellData(MTJSONObject cellData)
        {
            // Removes the whole obstacle sub-object, which drops all four fields at once.
            cellData.Remove("obstacle");
        }

        /// <summary>
        /// Changes only the type; hp, color and sub type keep their values, and the sprite is
        /// refreshed immediately.
        /// </summary>
        public void SetType(ObstacleType type)
        {
            _type = type;
            UpdateView();
        }

        protected override void UpdateView()
        {
            // The name is the type, then "_" plus the color when the color is not the default,
            // then "_" plus hp, then "Random" for a container with sub type 1. For example, a
            // container with hp 1 and sub type 1 gives "Container_1Random".
            string spriteName = _type.ToString();
            if (_color != default(ElementColor))
            {
                spriteName = spriteName + "_" + _color.ToString();
            }
            spriteName = spriteName + "_" + _hp;
            if (obstacleType == ObstacleType.Container && _subType == 1)
            {
                spriteName += "Random";
            }
            SetSprite(LEAssets.current.GetSprite(spriteName));
            base.UpdateView();
        }
    }
}
