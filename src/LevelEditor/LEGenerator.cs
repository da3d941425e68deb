/*
 * Marks an editor cell as a generator with a numeric ID. The ID can be edited through an input
 * view, compared in Equals, copied between generators and stored in cell JSON under "generatorId".
 * A generator needs an LEDirection property on its cell: CheckDependencies reports whether one
 * exists, and ValidateDependencies adds one set to Down if it is missing. The sprite is offset
 * toward the side opposite the cell direction, rotated to match it, and labelled with an ID flag
 * outside UI mode.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;
using QuabeRex.UI;
using UnityEngine.EventSystems;

namespace LevelEditor
{
    public class LEGenerator : LECellProperty
    {
        /// <summary>
        /// The generator's identifier, and the only value that tells two generators apart.
        /// </summary>
        [SerializeField]
        private int _id;

        public LEGenerator() : base() { }

        /// <summary>
        /// Two generators are equal only when their IDs match.
        /// </summary>
        public override System.Boolean Equals(LECellProperty other)
        {
            if (other is LEGenerator)
            {
                LEGenerator otherProperty = other as LEGenerator;
                return otherProperty._id == _id;
            }
            return false;
        }

        public override void OnCellDirectionChanged(Direction direction)
        {
            UpdateView();
        }

        public override System.String PropertyName()
        {
            return "Generator";
        }

        public override List<RectTransform> GetPropertyInfoView(System.Boolean includeTitle)
        {
            List<RectTransform> views = base.GetPropertyInfoView(true);
            {
                // ID
                PropertyInputView idView = PropertyViewManager.Current.CreateInputView(-1f);
                // The string passed to the callback is ignored; _id is read from the view's parsed
                // numberValue instead.
                System.Action<System.String> action = (value) => {
                    _id = idView.numberValue;
                };
                idView.SetView("ID", _id.ToString(), true, action);
                views.Add(idView.transform as RectTransform);
            }
            return views;
            
        }

        public override System.Boolean CopyFrom(LECellProperty other)
        {
            // A non-generator source is rejected before _id is touched.
            LEGenerator otherProperty = other as LEGenerator;
            if (otherProperty == null)
            {
                return false;
            }
            _id = otherProperty._id;

            return base.CopyFrom(other);
        }

        /// <summary>
        /// A property not attached to a cell passes the check. Once attached, the cell must also
        /// hold an LEDirection.
        /// </summary>
        public override System.Boolean CheckDependencies()
        {
            LECellView cell = cellView;
            if (cell != null)
                return cell.HasProperty<LEDirection>();
            else
                return true;
        }

        public override void ValidateDependencies()
        {
            LECellView cell = cellView;
            if (cell != null)
            {
                // Nothing is added when no LECellViewManager exists, so the dependency can stay
                // unmet.
                if (!cell.HasProperty<LEDirection>() && LECellViewManager.Current != null)
                {
                    LEDirection direction = LECellViewManager.Current.CreateCellProperty<LEDirection>();
                    // Down matches the default case in UpdateView, so the sprite's placement looks
                    // the same as before.
                    direction.SetData(Direction.Down);
                    cell.AddProperty(direction, true);
                }
            }
        }

        public override System.Boolean CanDeserialize(MTJSONObject cellData)
        {
            // Only the presence of the key is checked, not its value.
            return cellData["generatorId"] != null;
        }

        public override System.Boolean Deserialize(MTJSONObject cellData)
        {
            MTJSONObject generatorId = cellData["generatorId"];
            if (generatorId != null)
            {
                // The value is read as an integer.
                _id = generatorId.i;
                return base.Deserialize(cellData);
            }
            return false;
        }

        public override System.Boolean Serialize(MTJSONObject cellData)
        {
            // The ID is always written, including zero.
            cellData.Set("generatorId", _id, true);
            return base.Serialize(cellData);
        }

        public override void RemoveSelfFromCellData(MTJSONObject cellData)
        {
            cellData.Remove("generatorId");
        }

        protected override void UpdateView()
        {
            SetSprite(LEAssets.current.GetSprite("LEGenerator", false));
            Vector3 rotateVector = new Vector3(0, 0, 0);
            if (!isUI)
            {
                Vector3 moveVector = new Vector3(0, 0, transform.localPosition.z);
                // For example, Up gives y = -0.5 and a 180 degree turn, putting the sprite on the
                // lower half. Down and any other value use the default case.
                switch (cellView.direction)
                {
                    case Direction.Up: moveVector.y = -0.5f; rotateVector.z = 180; break;
                    case Direction.Left: moveVector.x = 0.5f; rotateVector.z = 270; break;
                    case Direction.Right: moveVector.x = -0.5f; rotateVector.z = 90; break;
                    default: moveVector.y = 0.5f; rotateVector.z = 0; break;
                }
                transform.localPosition = moveVector;
            }

            transform.localEulerAngles = rotateVector;
            // The flag is drawn 0.3 above the sprite, nudged slightly along z, and only on the
            // grid. UI mode removes any "IDFlag" left from an earlier call.
            if (!isUI)
            {
                AddIDFlag(_id, transform, new Vector3(0, 0.3f, -0.00001f), "IDFlag");
            }
            else
            {
                RemoveIDFlag(transform, "IDFlag");
            }

            base.UpdateView();
        }
    }
}
