/*
 * Holds a numbered teleporter on a level-editor cell. Odd ids are entry ends and even ids are exit
 * ends. The id is saved to and loaded from "teleId" in the cell's JSON, is carried over by
 * CopyFrom, and can be edited through an input field in the property panel. UpdateView picks the
 * In or Out sprite, then turns and shifts it to match the cell's direction. It adds an id flag in
 * the editor and removes it in UI previews.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Utils;
using QuabeRex.UI;

namespace LevelEditor
{
	public class LETeleporter : LECellProperty
	{
		/// <summary>
		/// The default of 1 makes a new teleporter an entry end.
		/// </summary>
		[SerializeField] private int _id = 1;
		
		public LETeleporter() {}
		
		public int id
		{
			get {return _id;}
			set {_id = value;}
		}
		
		/// <summary>
		/// For example, id 3 is an entry and id 4 is an exit. A negative odd id gives -1 here, so
		/// it counts as an exit.
		/// </summary>
		public bool isIn {get {return _id % 2 == 1;}}
		
		// -----------------------------------------------------------------------------------------------------------
		// overrides
		// -----------------------------------------------------------------------------------------------------------
		public override string PropertyName()
		{
			return "Teleporter";
		}

		public override bool Equals(LECellProperty other)
		{
			// Two teleporters match only when their ids are equal.
			return other is LETeleporter ? ((other as LETeleporter)._id == _id) : false;
		}

		public override void OnCellDirectionChanged(Direction direction)
		{
			UpdateView();
		}
		
		public override List<RectTransform> GetPropertyInfoView(bool includeTitle)
		{
			List<RectTransform> info = base.GetPropertyInfoView(true);
			
			// teleporter id
			var idView = PropertyViewManager.Current.CreateInputView(-1);
			Action<string> OnIDChanged = delegate(string text)
			{
				// This reads the parsed number from the input view and ignores the raw text. Any
				// value below 1, such as 0 or -2, becomes 1.
				_id = Mathf.Max(1, idView.numberValue);
			};
			idView.SetView("ID", _id.ToString(), true, OnIDChanged);
		
			info.Add(idView.transform as RectTransform);
			
			return info;
		}
		
		public override bool CopyFrom(LECellProperty other)
		{
			LETeleporter src = other as LETeleporter;
			if (src == null) return false;

			this._id = src._id;
			
			return base.CopyFrom(other);
		}

		public override bool CanDeserialize(MTJSONObject cellData)
		{
			MTJSONObject teleId = cellData["teleId"];
			// Unlike a shaft, the key only has to exist; its value is not checked.
			return teleId != null;
		}

		public override bool Deserialize(MTJSONObject cellData)
		{
			MTJSONObject teleId = cellData["teleId"];
			if (teleId != null)
			{
				// The stored value is taken as it is, without the minimum of 1 that the input
				// field enforces.
				_id = teleId.i;
				return base.Deserialize(cellData);
			}
			return false;
		}

		public override bool Serialize(MTJSONObject cellData)
		{
			cellData.Set("teleId", _id);
			return base.Serialize(cellData);
		}

		public override void RemoveSelfFromCellData(MTJSONObject cellData)
		{
			cellData.Remove("teleId");
		}
		
		protected override void UpdateView()
		{
			string spriteName = "LETeleporter";
			if (isIn) spriteName += "_In";
			else spriteName += "_Out";
			SetSprite(LEAssets.current.GetSprite(spriteName));
			
			Vector3 direction = new Vector3(0, 0, 0);
			if (!isUI)
			{
				// The z depth is kept and x and y are reset, so only one axis is set below.
				Vector3 sLocalPos = new Vector3(0, 0, transform.localPosition.z);
				switch (cellView.direction)
				{
				case Direction.Up:
					// The entry and exit ends sit 0.3 units from the centre on opposite sides.
					// With the default direction, id 1 ends up at y -0.3 and id 2 at y +0.3.
					sLocalPos.y = isIn ? 0.3f : -0.3f;
					direction.z = 180;
					break;
				case Direction.Left:
					sLocalPos.x = isIn ? -0.3f : 0.3f;
					direction.z = 270;
					break;
				case Direction.Right:
					sLocalPos.x = isIn ? 0.3f : -0.3f;
					direction.z = 90;
					break;
				default:
					sLocalPos.y = isIn ? -0.3f : 0.3f;
					direction.z = 0;
					break;
				}
				
				transform.localPosition = sLocalPos;
			}
			
			transform.localEulerAngles = direction;
			
			if (!isUI)
			{
				// The flag sits 0.3 left for an entry end or 0.3 right for an exit end, and
				// slightly in front of the sprite on z.
				AddIDFlag(_id, transform, new Vector3(isIn ? -0.3f : 0.3f, 0, -0.00001f));
			}
			else
			{
				RemoveIDFlag(transform);
			}
			
			base.UpdateView();
		}
	}
}
