/*
 * Edits one integer ID on a cell. The ID appears in the property panel as a numeric input, is
 * stored in the cell JSON under "cameraMoveToId", and is drawn on the grid as an ID flag beside
 * the sprite. The input callback writes straight into _id, so Serialize, Equals and CopyFrom all
 * see the latest edit. Deserialize reads the key back. UpdateView shows the flag or removes it,
 * depending on whether this instance is a UI copy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Utils;

namespace LevelEditor
{
    /// <summary>
    /// 位置移动
    /// </summary>
    public class LEMoveToCamera : LECellProperty
    {
        /// <summary>
        /// Two instances are equal only when this value matches, and CopyFrom carries it across.
        /// </summary>
        [SerializeField]
        private int _id = 0;
        #region Public Method or Event

        public LEMoveToCamera()
          
        {
        }
        #endregion
        #region Override Method

        public override string PropertyName()
        {
            return "MoveToCamera";
        }

        public override List<RectTransform> GetPropertyInfoView(bool includeTitle)
        {
            // Passes true for the title whatever includeTitle is, then appends the ID input after
            // the base views.
            var list = base.GetPropertyInfoView(true);
            {
                var idView = PropertyViewManager.Current.CreateInputView();
                System.Action<string> idInput = (value) =>
                {
                    // Reads the parsed number from the view rather than the raw string argument.
                    _id = idView.numberValue;
                };

                idView.SetView("ID", _id.ToString(), true, idInput);
                list.Add(idView.transform as RectTransform);
            }
            return list;
        }

        public override bool Equals(LECellProperty other)
        {
            if (other is LEMoveToCamera)
            {
                LEMoveToCamera otherProperty = other as LEMoveToCamera;
                return otherProperty._id == _id;
            }
            else
            {
                return false;
            }
        }

        public override bool CopyFrom(LECellProperty other)
        {
            var source = other as LEMoveToCamera;
            if (source == null)
            {
                return false;
            }
            _id = source._id;
            return base.CopyFrom(other);
        }

        public override bool CanDeserialize(MTJSONObject cellData)
        {
            // The key's presence is enough: any stored value, including 0, counts as this
            // property.
            return cellData["cameraMoveToId"] != null;
        }

        public override bool Deserialize(MTJSONObject cellData)
        {
            var dataJSONObject = cellData["cameraMoveToId"];
            if (dataJSONObject != null)
            {
                _id = dataJSONObject.i;

                return base.Deserialize(cellData);
            }

            return false;
        }

        public override bool Serialize(MTJSONObject cellData)
        {
            cellData.Set("cameraMoveToId", _id);
            return base.Serialize(cellData);
        }

        public override void RemoveSelfFromCellData(MTJSONObject cellData)
        {
            cellData.Remove("cameraMoveToId");
        }

        #endregion

        #region Protected Method

        protected override void UpdateView()
        {
            SetSprite(LEAssets.current.GetSprite("LEMoveToCamera"));

            // Grid cells get the flag offset 0.3 to the left with a tiny negative z. UI copies
            // have any existing flag removed instead.
            if (!isUI)
            {
                AddIDFlag(_id, this.transform, new Vector3(-0.3f, 0f, -0.00001f));
            }
            else
            {
                RemoveIDFlag(transform);
            }
            base.UpdateView();
        }

        #endregion
    }
}
