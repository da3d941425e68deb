/*
 * Gives a cell a nozzle that faces one of four directions. _positionIndex is an index into the
 * base class's fourDirections list, and the property panel dropdown edits it. Serialize converts
 * the index to the Direction value's integer and stores it under "nozzle"/"position". Deserialize
 * converts a stored Direction back to an index through GetFourDirectionIndex. UpdateView uses the
 * same direction to move the sprite toward that edge on the grid and to rotate it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Utils;

namespace LevelEditor
{
    /// <summary>
    /// 喷嘴
    /// </summary>
    public class LENozzle : LECellProperty
    {
        /// <summary>
        /// This is an index into fourDirections, not a Direction value. It defaults to entry 1 and
        /// must stay within that list's range, because Serialize and UpdateView index with it
        /// directly.
        /// </summary>
        [SerializeField]
        private int _positionIndex = 1;

        #region Override Method

        public override string PropertyName()
        {
            return "Nozzle";
        }

        public override bool Equals(LECellProperty other)
        {
            if (other is LENozzle)
            {
                LENozzle otherProperty = other as LENozzle;
                return otherProperty._positionIndex == _positionIndex;
            }
            else
            {
                return false;
            }
        }


        public override List<RectTransform> GetPropertyInfoView(bool includeTitle)
        {
            // Always asks the base for its title, then appends one dropdown whose initial
            // selection is the current index.
            var list = base.GetPropertyInfoView(true);

            var positionView = PropertyViewManager.Current.CreateDropdownView();
            Dropdown.DropdownEvent positionChangeEvent = new Dropdown.DropdownEvent();
            positionChangeEvent.AddListener((value) =>
            {
                _positionIndex = value;
            });
            positionView.SetView("Position", GetFourDirectionNames(), _positionIndex, positionChangeEvent);
            list.Add(positionView.transform as RectTransform);


            return list;
        }

        public override bool CopyFrom(LECellProperty other)
        {
            var source = other as LENozzle;
            if (source == null)
            {
                return false;
            }

            _positionIndex = source._positionIndex;

            return base.CopyFrom(other);
        }

        public override bool CanDeserialize(MTJSONObject cellData)
        {
            return cellData["nozzle"] != null;
        }

        public override bool Deserialize(MTJSONObject cellData)
        {
            var dataJSONObject = cellData["nozzle"];
            if (dataJSONObject != null)
            {
                _positionIndex = GetFourDirectionIndex((Direction)dataJSONObject.GetInt("position"));
                return base.Deserialize(cellData);
            }

            return false;
        }

        public override bool Serialize(MTJSONObject cellData)
        {
            MTJSONObject dataJSONObject = cellData["nozzle"];
            // Reuses an existing "nozzle" dictionary so that other keys inside it survive. A new
            // dictionary is created when the entry is missing or is not a dictionary.
            if (dataJSONObject == null || !dataJSONObject.isDict)
            {
                dataJSONObject = MTJSONObject.CreateDict();
                cellData.Add("nozzle", dataJSONObject);
            }

            dataJSONObject.Set("position", (int)fourDirections[_positionIndex]);
            return base.Serialize(cellData);
        }

        public override void RemoveSelfFromCellData(MTJSONObject cellData)
        {
            cellData.Remove("nozzle");
        }
        #endregion

        #region Protected Method

        protected override void UpdateView()
        {
            SetSprite(LEAssets.current.GetSprite("LENozzle"));
            Vector3 rotation = new Vector3(0f, 0f, 0f);
            var direction = fourDirections[_positionIndex];
            // Only grid instances are moved. UI copies keep their position and only get the
            // rotation below.
            if (!isUI)
            {
                // Keeps the current depth and places the sprite 0.7 units from the cell centre
                // toward the facing edge; for example, Left gives (-0.7, 0, z). Any direction
                // other than Down, Left or Right falls to the default case and moves up.
                Vector3 position = new Vector3(0f, 0f, base.transform.localPosition.z);
                switch (direction)
                {
                    case Direction.Down:
                        position.y = -0.7f;
                        break;
                    case Direction.Left:
                        position.x = - 0.7f;
                        break;
                    case Direction.Right:
                        position.x =  0.7f;
                        break;
                    default:
                        position.y = 0.7f;
                        break;
                }
                base.transform.localPosition = position;
            }

            // Rotation about z is 0 for Down, 270 for Left, 90 for Right, and 180 degrees for
            // every other direction.
            switch (direction)
            {
                case Direction.Down:
                    rotation.z = 0f;
                    break;
                case Direction.Left:
                    rotation.z = 270f;
                    break;
                case Direction.Right:
                    rotation.z = 90f;
                    break;
                default:
                    rotation.z = 180f;
                    break;
            }
            base.transform.localEulerAngles = rotation;

            base.UpdateView();
        }

        #endregion
    }
}
