/*
 * Conveyor cell property for the level editor. It keeps an entry direction and an exit direction
 * as indices into fourDirections, plus two teleport IDs. UpdateDirection applies editor input to
 * those indices and redraws only when something changed and the view has started. UpdateView picks
 * a straight or turn sprite, then mirrors and rotates it from the two directions and places ID
 * flags. Serialize and Deserialize move the same four values to and from the cell's "conveyor"
 * JSON entry, and Equals and CopyFrom compare and copy exactly those four fields before deferring
 * to the base class.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Utils;

namespace LevelEditor
{
	public class LEConveyor : LECellProperty
	{
        /// <summary>
        /// These are indices into fourDirections rather than Direction values. Every getter reads
        /// them directly, so they must stay within that array's bounds.
        /// </summary>
        [SerializeField]
		private int _inDirectionIndex;
        [SerializeField]
		private int _outDirectionIndex;

        /// <summary>
        /// Teleport IDs. Zero or below counts as unset, so such an ID is neither written to JSON
        /// nor shown as a flag.
        /// </summary>
        [SerializeField]
        private int _teleInId;
        [SerializeField]
        private int _teleOutId;

        public Direction inDirection
        {
            get
            {
                return fourDirections[_inDirectionIndex];
            }

            // Values missing from fourDirections, Direction.None included, give -1 and leave the
            // stored index unchanged.
            set
            {
                int index = Array.IndexOf<Direction>(fourDirections, value);
                if (index != -1)
                {
                    _inDirectionIndex = index;
                }
            }
        }

        public Direction outDirection
        {
            get
            {
                return fourDirections[_outDirectionIndex];
            }

            set
            {
                int index = Array.IndexOf<Direction>(fourDirections, value);
                if (index != -1)
                {
                    _outDirectionIndex = index;
                }
            }
        }

		public override string PropertyName ()
		{
			return "Conveyor";
		}

		/// <summary>
		/// With reset, both ends snap to the given direction and the belt becomes straight.
		/// Otherwise the new direction edits one end or both, depending on the dot products below.
		/// The method returns true only when an index actually changed.
		/// </summary>
		public override bool UpdateDirection(Direction direction, bool isOut, bool reset)
		{
			if(direction == Direction.None)
			{
				return false;
			}

			int lastInDirectionIndex = _inDirectionIndex;
			int lastOutDirectionIndex = _outDirectionIndex;

			if(reset)
			{
				inDirection = direction;
				outDirection = direction;
			}
			else
			{
				Vector2 newDirection = direction.dirToV2();
				Vector2 inDir = inDirection.dirToV2();
				Vector2 outDir = outDirection.dirToV2();

				// A zero dot product means the two ends are perpendicular, so the conveyor
				// currently turns. A nonzero one means they are parallel, so it is straight or
				// reversed.
				bool isInOutNotOpposite = (Vector2.Dot(inDir, outDir) == 0);

				if(isInOutNotOpposite)
				{
					// While turning, the end parallel to the new direction is replaced. For
					// example, with in=(1,0), out=(0,1) and new=(-1,0), the absolute dot with in
					// is 1, so inDirection takes the new direction and the turn is kept.
					if(Mathf.Abs(Vector2.Dot(newDirection, inDir)) == 1)
					{
						inDirection = direction;
					}
					else if(Mathf.Abs(Vector2.Dot(newDirection, outDir)) == 1)
					{
						outDirection = direction;
					}
				}
				else
				{
					// On a straight conveyor a perpendicular direction creates a turn, and isOut
					// decides which end moves.
					if(Mathf.Abs(Vector2.Dot(newDirection, inDir)) == 0)
					{
						if(isOut)
						{
							outDirection = direction;
						}
						else
						{
							inDirection = direction;
						}
					}
					else
					{
						// A direction parallel to a straight conveyor replaces both ends, so the
						// belt stays straight.
						inDirection = direction;
						outDirection = direction;
					}
				}
			}

			bool hasChanged = (_inDirectionIndex != lastInDirectionIndex || _outDirectionIndex != lastOutDirectionIndex);
			if(hasChanged && _isStarted)
			{
				UpdateView();
			}
			return hasChanged;
		}

		public override bool Equals(LECellProperty other)
		{
			LEConveyor otherConveyor = other as LEConveyor;
			if (!(otherConveyor is LEConveyor))
				return false;
			return	otherConveyor._inDirectionIndex == _inDirectionIndex &&
				otherConveyor._outDirectionIndex == _outDirectionIndex &&
                otherConveyor._teleInId == _teleInId &&
                otherConveyor._teleOutId == _teleOutId;
		}

        /// <summary>
        /// Adds two numeric inputs below the base rows. Each callback ignores the raw string and
        /// stores the input view's parsed numberValue into its ID field.
        /// </summary>
        public override List<RectTransform> GetPropertyInfoView(bool includeTitle)
        {
            List<RectTransform> infoList = base.GetPropertyInfoView(true);

            {
                PropertyInputView inIdView = PropertyViewManager.Current.CreateInputView(-1);
                Action<string> inValueChange = (s) =>
                {
                    _teleInId = inIdView.numberValue;
                };
                inIdView.SetView("In ID", _teleInId.ToString(), true, inValueChange);
                infoList.Add(inIdView.transform as RectTransform);
            }

            {
                PropertyInputView outIdView = PropertyViewManager.Current.CreateInputView(-1);
                Action<string> outValueChange = (s) =>
                {
                    _teleOutId = outIdView.numberValue;
                };
                outIdView.SetView("Out ID", _teleOutId.ToString(), true, outValueChange);
                infoList.Add(outIdView.transform as RectTransform);
            }

            return infoList;
        }

		public override bool CopyFrom(LECellProperty other)
		{
			LEConveyor conveyorTile = other as LEConveyor;
			if(conveyorTile == null)
			{
				return false;
			}

			_inDirectionIndex = conveyorTile._inDirectionIndex;
			_outDirectionIndex = conveyorTile._outDirectionIndex;
            _teleInId = conveyorTile._teleInId;
            _teleOutId = conveyorTile._teleOutId;

			return base.CopyFrom(other);
		}

		public override bool CanDeserialize (MTJSONObject cellData)
		{
			MTJSONObject data = cellData["conveyor"];
			return data != null;
		}

		public override bool Deserialize(MTJSONObject cellData)
		{
			MTJSONObject data = cellData["conveyor"];
			if(data != null)
			{
                // The JSON holds Direction values, not indices, and GetFourDirectionIndex maps
                // them back with 0 passed as the fallback index. Missing tele IDs read as 0, which
                // matches Serialize leaving unset ones out.
                _outDirectionIndex = GetFourDirectionIndex((Direction)data.GetInt("outDirection", 0), 0);
                _inDirectionIndex = GetFourDirectionIndex((Direction)data.GetInt("inDirection", 0), 0);
                _teleInId = data.GetInt("teleInId", 0);
                _teleOutId = data.GetInt("teleOutId", 0);
				return base.Deserialize(cellData);
			}
			return false;
		}

		public override bool Serialize (MTJSONObject cellData)
		{
			MTJSONObject data = cellData["conveyor"];
			// A missing or non-dictionary "conveyor" entry is replaced with a fresh dictionary
			// before any field is written into it.
			if(data == null || !data.isDict)
			{
				data = MTJSONObject.CreateDict();
				cellData.Add("conveyor", data);
			}

			data.Set("outDirection", (int)fourDirections[_outDirectionIndex], true);
			data.Set("inDirection", (int)fourDirections[_inDirectionIndex], true);
            // Unset IDs are removed rather than written as 0, so clearing an ID leaves no stale
            // key from an earlier save.
            if (_teleInId > 0)
            {
                data.Set("teleInId", _teleInId, true);
            }
            else
            {
                data.Remove("teleInId");
            }

            if (_teleOutId > 0)
            {
                data.Set("teleOutId", _teleOutId, true);
            }
            else
            {
                data.Remove("teleOutId");
            }

			return base.Serialize(cellData);
		}

		public override void RemoveSelfFromCellData (MTJSONObject cellData)
		{
			cellData.Remove("conveyor");
		}

		protected override void UpdateView()
		{
			#region 1. Change sprite
			Direction outDir = fourDirections[_outDirectionIndex];
			Vector2 outDirVector = outDir.dirToV2();

			Direction inDir = fourDirections[_inDirectionIndex];
			Vector2 inDirVector = inDir.dirToV2();

			// Equal ends give the straight sprite. Otherwise the sign of the 2D cross product of
			// out and in picks mirroring. For example, with out=(0,1) and in=(1,0), the product is
			// 0·0 − 1·1 = −1, which is not above 0, so the turn sprite is mirrored through a
			// negative x scale.
			bool isForward = (outDir == inDir);
			bool isFlip = (!isForward) && !((outDirVector.x * inDirVector.y - outDirVector.y * inDirVector.x) > 0);

			string conveyorType = "LEConveyor" + (isForward ? "Forward" : "Turn");
			SetSprite(LEAssets.current.GetSprite(conveyorType, false));

			Vector3 localScale = new Vector3(1, 1, 1);
			if(isFlip)
			{
				localScale.x = -localScale.x;
			}
			transform.localScale = localScale;
			#endregion

			#region 2. Change rotation
			// Rotation is chosen from the exit direction, with a separate angle for each direction
			// when the sprite is mirrored.
			Vector3 localEuler = new Vector3(0, 0, 0);
			if(outDir == Direction.Up)
			{
				localEuler.z = isFlip ? 90 : -90;
			}
			else if(outDir == Direction.Left)
			{
				localEuler.z = isFlip ? 180 : 0;
			}
			else if(outDir == Direction.Right)
			{
				localEuler.z = isFlip ? 0 : 180;
			}
			else if(outDir == Direction.Down)
			{
				localEuler.z = isFlip ? -90 : 90;
			}
			transform.localEulerAngles = localEuler;
			#endregion

			#region 3. Flags of tele in & out
            // Editor grid views get a flag for each positive ID. The exit flag offset is +x for
            // straight belts and +y for turns. UI views always drop both flags.
            if (!isUI)
            {
                if (_teleInId > 0)
                {
                    AddIDFlag(_teleInId, transform, new Vector3(-0.45f, 0, -0.00001f), "InIDFlag");
                }
                else
                {
                    RemoveIDFlag(transform, "InIDFlag");
                }

                if (_teleOutId > 0)
                {
                    AddIDFlag(_teleOutId, transform, new Vector3(isForward ? 0.45f : 0, isForward ? 0 : 0.45f, -0.00001f), "OutIDFlag");
                }
                else
                {
                    RemoveIDFlag(transform, "OutIDFlag");
                }
            }
            else
            {
                RemoveIDFlag(transform, "InIDFlag");
                RemoveIDFlag(transform, "OutIDFlag");
            }
			#endregion

			base.UpdateView();
		}
	}
}
