/*
 * Single-direction cell property. It holds one index into fourDirections, starting at 1, stores it
 * under the cell's "direction" key as a Direction value, and draws one arrow sprite rotated to
 * match. SetData and UpdateDirection both go through the private setter, which ignores directions
 * missing from fourDirections, and they redraw only after start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Utils;

namespace LevelEditor
{
	public class LEDirection : LECellProperty
	{
		[SerializeField]
		private int _directionIndex = 1;

        public Direction direction
        {
            get
            {
                return fourDirections[_directionIndex];
            }

            private set
            {
                int index = Array.IndexOf<Direction>(fourDirections, value);
                if (index != -1)
                {
                    _directionIndex = index;
                }
            }
        }

		public override string PropertyName ()
		{
			return "Direction";
		}

		/// <summary>
		/// Unlike UpdateDirection, this redraws after start even when the index did not change.
		/// </summary>
		public void SetData(Direction direction = Direction.Down)
		{
			this.direction = direction;

			if(_isStarted)
			{
				UpdateView();
			}
		}

		/// <summary>
		/// isOut and reset have no effect here, because the single direction is simply replaced.
		/// </summary>
		public override bool UpdateDirection(Direction direction, bool isOut, bool reset)
		{
			if(direction == Direction.None)
			{
				return false;
			}

			int last = _directionIndex;
			this.direction = direction;

			bool hasChanged = (_directionIndex != last);
			if(hasChanged && _isStarted)
			{
				UpdateView();
			}
			return hasChanged;
		}

		public override bool Equals(LECellProperty other)
		{
			LEDirection otherDirection = other as LEDirection;
			if (!(otherDirection is LEDirection))
				return false;
			return (otherDirection._directionIndex == _directionIndex);
		}

		public override bool CopyFrom(LECellProperty other)
		{
			LEDirection directionTile = other as LEDirection;
			if(directionTile == null)
			{
				return false;
			}

			_directionIndex = directionTile._directionIndex;

			return base.CopyFrom(other);
		}

		public override bool CanDeserialize (MTJSONObject cellData)
		{
			MTJSONObject data = cellData["direction"];
			return data != null;
		}

		public override bool Deserialize(MTJSONObject cellData)
		{
			MTJSONObject data = cellData["direction"];
			if(data != null)
			{
				// The entry is a bare integer, not a dictionary. GetFourDirectionIndex converts it
				// to an index, with 1 passed as the fallback.
				_directionIndex = GetFourDirectionIndex((Direction)data.i, 1);
				return base.Deserialize(cellData);
			}
			return false;
		}

		public override bool Serialize (MTJSONObject cellData)
		{
			cellData.Set("direction", (int)fourDirections[_directionIndex], true);
			return base.Serialize(cellData);
		}

		public override void RemoveSelfFromCellData (MTJSONObject cellData)
		{
			cellData.Remove("direction");
		}

		protected override void UpdateView()
		{
			SetSprite(LEAssets.current.GetSprite("LEDirection", false));

			Vector3 localEuler = new Vector3(0, 0, 0);
			Direction direction = fourDirections[_directionIndex];
			// Down and any other value not listed fall to the default angle of 0.
			switch (direction)
			{
			case Direction.Up:
				localEuler.z = 180f;
				break;
			case Direction.Left:
				localEuler.z = 270f;
				break;
			case Direction.Right:
				localEuler.z = 90f;
				break;
			default:
				localEuler.z = 0;
				break;
			}
			transform.localEulerAngles = localEuler;

			base.UpdateView();
		}
	}
}
